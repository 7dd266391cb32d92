/*
 * Startup step; steps run in one scope, sorted by ascending Orden.
 */
namespace Dalrazo.Inyecciones.Servicios
{
	using System.Threading;
	using System.Threading.Tasks;

	public interface IProcesoDeArranqueEncolado
	{
		int Orden { get; }

		Task ExecuteAsync(CancellationToken stoppingToken);
	}
}
