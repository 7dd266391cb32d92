/*
 * Applies pending migrations for TContexto as a queued startup process.
 */
namespace Dalrazo.EF.Servicios
{
	using Microsoft.EntityFrameworkCore;
	using Dalrazo.Inyecciones.Servicios;
	using System.Threading.Tasks;

	public class ProcesoMigracionBaseDeDatos<TContexto> : IProcesoDeArranqueEncolado where TContexto : DbContext
	{
		private readonly TContexto _contexto;

		public ProcesoMigracionBaseDeDatos(TContexto contexto)
		{
			this._contexto = contexto;
		}

		public int Orden { get { return -1000000; } }

		/// <summary>
		/// Migrate runs synchronously and stoppingToken is ignored, so the caller is blocked until
		/// migration finishes or throws.
		/// </summary>
		public Task ExecuteAsync(System.Threading.CancellationToken stoppingToken)
		{
			this._contexto.Database.Migrate();
			return Task.CompletedTask;
		}
	}

}
