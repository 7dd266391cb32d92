namespace Dalrazo.EF.Configuraciones
{
	using System.Collections.Generic;
	using Microsoft.EntityFrameworkCore.Infrastructure;
	using Microsoft.Extensions.DependencyInjection;
	using Dalrazo.Bd.Modelos;

	/// <summary>
	/// Lleva en las opciones del contexto el controlador de base de datos para el que se configuró.
	/// </summary>
	public class ExtensionDeOpcionesDeContextoBd : IDbContextOptionsExtension
	{
		public ExtensionDeOpcionesDeContextoBd(ControladorBD p_controlador)
		{
			this.Controlador = p_controlador;
			this.Info = new InformacionDeExtension(this);
		}

		public ControladorBD Controlador { get; }

		public DbContextOptionsExtensionInfo Info { get; }

		/// <summary>
		/// Adds no services; the extension only carries the controller.
		/// </summary>
		public void ApplyServices(IServiceCollection p_servicios)
		{
		}

		public void Validate(IDbContextOptions p_opciones)
		{
		}

		private class InformacionDeExtension : DbContextOptionsExtensionInfo
		{
			public InformacionDeExtension(ExtensionDeOpcionesDeContextoBd p_extension) : base(p_extension)
			{
			}

			private ControladorBD Controlador => ((ExtensionDeOpcionesDeContextoBd)this.Extension).Controlador;

			/// <summary>
			/// Carries data only, so it does not count as the database provider.
			/// </summary>
			public override bool IsDatabaseProvider => false;

			public override string LogFragment => "Controlador=" + this.Controlador + " ";

			// Cada controlador tiene su propio proveedor interno de servicios, y con él su propio modelo en caché.
			public override int GetServiceProviderHashCode() => this.Controlador.GetHashCode();

			/// <summary>
			/// Must agree with the hash above: only equal controllers share a provider.
			/// </summary>
			public override bool ShouldUseSameServiceProvider(DbContextOptionsExtensionInfo p_otra)
				=> p_otra is InformacionDeExtension v_otra && v_otra.Controlador == this.Controlador;

			public override void PopulateDebugInfo(IDictionary<string, string> p_informacion)
			{
				p_informacion["Dalrazo:Controlador"] = this.Controlador.ToString();
			}
		}
	}
}
