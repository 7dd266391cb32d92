/*
 * Begins, keeps or discards a transaction, each in a sync and an async form.
 */
namespace Dalrazo.Bd.Servicios
{
	using System.Threading.Tasks;

	public interface IUnidadDeTrabajo
	{
		void Empieza();
		Task EmpiezaAsync();
		void Valida();
		Task ValidaAsync();
		void Descarta();
		Task DescartaAsync();
	}
}
