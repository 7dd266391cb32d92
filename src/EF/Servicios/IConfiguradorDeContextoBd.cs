/*
 * Model setup for one context type, tagged with the controller it targets.
 */
namespace Dalrazo.EF.Servicios
{
	using Microsoft.EntityFrameworkCore;
	using Dalrazo.Bd.Modelos;

	public interface IConfiguradorDeContextoBd<TContexto> where TContexto : DbContext
	{
		ControladorBD Controlador { get; }

		void Configurar(ModelBuilder p_modelBuilder);
	}
}
