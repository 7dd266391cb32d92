namespace Dalrazo.Inyecciones.Servicios
{
	using System.Linq;
	using System.Threading;
	using System.Threading.Tasks;
	using Microsoft.Extensions.DependencyInjection;
	using Microsoft.Extensions.Hosting;

	/// <summary>
	/// Al arrancar el host, ejecuta en un mismo ámbito los procesos de arranque encolados, por su orden.
	/// </summary>
	public class ServicioDeArranqueEncolado : IHostedService
	{
		private readonly IServiceScopeFactory fabricaDeAmbitos;

		public ServicioDeArranqueEncolado(IServiceScopeFactory p_fabricaDeAmbitos)
		{
			this.fabricaDeAmbitos = p_fabricaDeAmbitos;
		}

		public async Task StartAsync(CancellationToken p_cancelacion)
		{
			// One scope for all processes, so they share scoped services.
			using (var v_ambito = this.fabricaDeAmbitos.CreateScope())
			{
				// OrderBy is stable, so equal Orden keeps registration order. A failing process
				// stops the rest and fails StartAsync.
				foreach (var v_proceso in v_ambito.ServiceProvider.GetServices<IProcesoDeArranqueEncolado>().OrderBy(p_proceso => p_proceso.Orden))
				{
					await v_proceso.ExecuteAsync(p_cancelacion);
				}
			}
		}

		public Task StopAsync(CancellationToken p_cancelacion)
		{
			return Task.CompletedTask;
		}
	}
}
