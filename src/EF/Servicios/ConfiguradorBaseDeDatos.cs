/*
 * Builds a context whose model comes from injected configurators, applying only those written for
 * the engine named in the options. ContextoBd reads that engine from an options extension added at
 * registration and filters its configurators by it in OnModelCreating. Each
 * ConfiguradorDeContextoBd applies itself as an entity type configuration.
 */
namespace Dalrazo.EF.Servicios
{
	using System.Collections.Generic;
	using System.Diagnostics;
	using Microsoft.EntityFrameworkCore;
	using Microsoft.EntityFrameworkCore.Diagnostics;
	using Microsoft.EntityFrameworkCore.Metadata.Builders;
	using Microsoft.Extensions.Logging;
	using Dalrazo.Bd.Modelos;
	using Dalrazo.EF.Configuraciones;

	public abstract class ConfiguradorDeContextoBd<TContexto, TEntidad> 
		: IConfiguradorDeContextoBd<TContexto>,
		IEntityTypeConfiguration<TEntidad> where TContexto : DbContext 
		where TEntidad : class
	{
		public abstract Dalrazo.Bd.Modelos.ControladorBD Controlador { get; }
		public abstract void Configure(EntityTypeBuilder<TEntidad> builder);

		/// <summary>
		/// ApplyConfiguration calls back into Configure with the entity's builder.
		/// </summary>
		public void Configurar(ModelBuilder p_modelBuilder) => p_modelBuilder.ApplyConfiguration(this);
	}

	public class ContextoBd<TContexto> : DbContext where TContexto : DbContext
	{
		public ContextoBd(DbContextOptions<TContexto> p_opciones, IEnumerable<IConfiguradorDeContextoBd<TContexto>> p_configuradores) : base(p_opciones)
		{
			this.configuradores = p_configuradores;

			// The options must carry ExtensionDeOpcionesDeContextoBd, which ConfiguraBaseDeDatos
			// adds; if it is absent, v_ext is null and construction throws.
			var v_ext = p_opciones.FindExtension<ExtensionDeOpcionesDeContextoBd>();
			this.controlador = v_ext.Controlador;
		}

		protected override void OnModelCreating(ModelBuilder modelBuilder)
		{
			foreach(var v_configurador in this.configuradores)
			{
				if (v_configurador.Controlador == this.controlador)
				{
					v_configurador.Configurar(modelBuilder);
				}
			}
		}

		protected override void OnConfiguring(DbContextOptionsBuilder optionsBuilder)
		{
			base.OnConfiguring(optionsBuilder);

			// Every EF log message at Debug level or above is written to Trace.
			optionsBuilder.LogTo(s =>
			{
				Trace.WriteLine(s);
			}, LogLevel.Debug);
		}

		private readonly IEnumerable<IConfiguradorDeContextoBd<TContexto>> configuradores;
		private readonly ControladorBD controlador;
	}
}
