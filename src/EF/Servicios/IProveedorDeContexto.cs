/*
 * Gives a DbContext bound to a named connection identifier.
 */
namespace Dalrazo.EF.Servicios
{
	using Microsoft.EntityFrameworkCore;

	public interface IProveedorDeContexto
	{
		string IdentificadorConexion { get; }

		DbContext DameContexto();
	}
}
