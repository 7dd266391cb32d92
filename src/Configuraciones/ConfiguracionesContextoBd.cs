/*
 * Registers an Entity Framework Core context for one of several database engines, chosen from
 * options bound from configuration. The public ConfiguraBaseDeDatos builds an OpcionesContextoBd
 * from a configuration section, lets the caller change it, then passes it to the private overload.
 * That overload registers the context, a unit of work over it, the options themselves and, when
 * automatic migration is on, a startup step that migrates the database. The context's options
 * callback reads OpcionesContextoBd back from the service provider rather than using the passed
 * instance, so it sees the copy made by Configure.
 */
namespace Dalrazo.Configuraciones
{
	using System;
	using System.Data.Common;
	using Microsoft.EntityFrameworkCore;
	using Microsoft.EntityFrameworkCore.Infrastructure;
	using Microsoft.EntityFrameworkCore.Metadata.Builders;
	using Microsoft.Extensions.Configuration;
	using Microsoft.Extensions.DependencyInjection;
	using Microsoft.Extensions.Hosting;
	using Microsoft.Extensions.Options;
	using Dalrazo.Bd.Modelos;
	using Dalrazo.Inyecciones.Servicios;
	using Dalrazo.EF.Servicios;
	using Dalrazo.EF.Configuraciones;
	using System.Collections.Generic;

	public static class ConfiguracionesContextoBd
	{
		/// <summary>
		/// With the default key the "BaseDeDatos" section is bound; passing null binds the whole
		/// configuration root instead. p_setupAction runs after binding, so any value it sets wins
		/// over configuration.
		/// </summary>
		public static IHostApplicationBuilder ConfiguraBaseDeDatos<TContexto>(
			this IHostApplicationBuilder p_builder,
			Action<OpcionesContextoBd>? p_setupAction = null,
			string? p_configKey = "BaseDeDatos") where TContexto : DbContext
		{
			var v_opciones = new OpcionesContextoBd();

			if( p_configKey != null ) 
			{
				p_builder.Configuration.Bind( p_configKey, v_opciones);
			}
			else
			{
				p_builder.Configuration.Bind(v_opciones);
			}

			p_setupAction?.Invoke(v_opciones);

			return p_builder.ConfiguraBaseDeDatos<TContexto>(v_opciones);
		}

		private static IHostApplicationBuilder ConfiguraBaseDeDatos<TContexto>(
			this IHostApplicationBuilder p_builder,			
			OpcionesContextoBd p_opciones) where TContexto : DbContext
		{
			// The callback runs when the context's options are built, not here, so every value it
			// reads comes from the OpcionesContextoBd registered further down.
			p_builder.Services.AddDbContext<TContexto>(
				(serviceProvider, options) =>
				{
					var v_opciones = serviceProvider.GetRequiredService<OpcionesContextoBd>();

					// An undefined Tipo value matches no case, so it leaves no provider chosen on
					// the options.
					switch (v_opciones.Tipo)
					{
						case OpcionesContextoBd.TipoBd.InMemory:
							// Conexion serves as the in-memory database name; when it is null,
							// every context set up this way shares the name "Database".
							options.UseInMemoryDatabase(v_opciones.Conexion ?? "Database",
								inMemoryOptions =>
								{
								}
							);
							break;
						case OpcionesContextoBd.TipoBd.Sqlite:
							options.UseSqlite(v_opciones.Conexion,
								sqliteOptions =>
								{
									// The migrations assembly is looked up by the current engine,
									// so an entry for another engine is ignored and a missing one
									// keeps the provider's default.
									if (v_opciones.EnsambladosDeMigracion.TryGetValue(v_opciones.Tipo, out string? v_ensamblado))
									{
										sqliteOptions.MigrationsAssembly(v_ensamblado);
									}

									// The history table is renamed only when a name is given; the
									// schema may stay null.
									if (v_opciones.NombreTablaMigraciones != null)
									{
										sqliteOptions.MigrationsHistoryTable(v_opciones.NombreTablaMigraciones, v_opciones.EsquemaTablaMigraciones);
									}

									// DividirConsultas false, its default, keeps single-query
									// loading of included collections; true splits them into
									// separate queries.
									sqliteOptions.UseQuerySplittingBehavior(v_opciones.DividirConsultas ? QuerySplittingBehavior.SplitQuery : QuerySplittingBehavior.SingleQuery);
								}
							);
							break;
						case OpcionesContextoBd.TipoBd.Oracle:
						// Dalrazo and Oracle both use the Oracle provider, fixed to version 19 SQL
						// compatibility.
						case OpcionesContextoBd.TipoBd.Dalrazo:
							options.UseOracle(v_opciones.Conexion,
								oracleOptions =>
								{
									oracleOptions.UseOracleSQLCompatibility(OracleSQLCompatibility.DatabaseVersion19);

									if (v_opciones.EnsambladosDeMigracion.TryGetValue(v_opciones.Tipo, out string? v_ensamblado))
									{
										oracleOptions.MigrationsAssembly(v_ensamblado);
									}

									if (v_opciones.NombreTablaMigraciones != null)
									{
										oracleOptions.MigrationsHistoryTable(v_opciones.NombreTablaMigraciones, v_opciones.EsquemaTablaMigraciones);
									}

									oracleOptions.UseQuerySplittingBehavior(v_opciones.DividirConsultas ? QuerySplittingBehavior.SplitQuery : QuerySplittingBehavior.SingleQuery);
								}
							);
							break;
						case OpcionesContextoBd.TipoBd.PostgreSql:
							options.UseNpgsql(v_opciones.Conexion,
								postgresOptions =>
								{
									if (v_opciones.EnsambladosDeMigracion.TryGetValue(v_opciones.Tipo, out string? v_ensamblado))
									{
										postgresOptions.MigrationsAssembly(v_ensamblado);

									}

									if (v_opciones.NombreTablaMigraciones != null)
									{
										postgresOptions.MigrationsHistoryTable(v_opciones.NombreTablaMigraciones, v_opciones.EsquemaTablaMigraciones);
									}

									postgresOptions.UseQuerySplittingBehavior(v_opciones.DividirConsultas ? QuerySplittingBehavior.SplitQuery : QuerySplittingBehavior.SingleQuery);
								}
							);
							break;
						case OpcionesContextoBd.TipoBd.SqlServer:
							options.UseSqlServer(v_opciones.Conexion,
								sqlServerOptions =>
								{
									if (v_opciones.EnsambladosDeMigracion.TryGetValue(v_opciones.Tipo, out string? v_ensamblado))
									{
										sqlServerOptions.MigrationsAssembly(v_ensamblado);
									}

									if (v_opciones.NombreTablaMigraciones != null)
									{
										sqlServerOptions.MigrationsHistoryTable(v_opciones.NombreTablaMigraciones, v_opciones.EsquemaTablaMigraciones);
									}

									sqlServerOptions.UseQuerySplittingBehavior(v_opciones.DividirConsultas ? QuerySplittingBehavior.SplitQuery : QuerySplittingBehavior.SingleQuery);
								}
							);
							break;
						case OpcionesContextoBd.TipoBd.MariaDb:
							// AutoDetect opens a connection to read the server version each time
							// this callback runs; if it throws for any reason, the exception is
							// swallowed and the fixed MariaDB 10.6.0 version is used.
							var v_versionMariaDb = ServerVersion.Create(10, 6, 0, Pomelo.EntityFrameworkCore.MySql.Infrastructure.ServerType.MariaDb);
							try
							{
								v_versionMariaDb = ServerVersion.AutoDetect(v_opciones.Conexion??"");
							}
							catch { }
							

							options.UseMySql(v_opciones.Conexion??"", v_versionMariaDb,
								mySqlOptions =>
								{
									if (v_opciones.EnsambladosDeMigracion.TryGetValue(v_opciones.Tipo, out string? v_ensamblado))
									{
										mySqlOptions.MigrationsAssembly(v_ensamblado);
									}

									if (v_opciones.NombreTablaMigraciones != null)
									{
										mySqlOptions.MigrationsHistoryTable(v_opciones.NombreTablaMigraciones, v_opciones.EsquemaTablaMigraciones);
									}

									mySqlOptions.UseQuerySplittingBehavior(v_opciones.DividirConsultas ? QuerySplittingBehavior.SplitQuery : QuerySplittingBehavior.SingleQuery);
								}
							);


							break;
						case OpcionesContextoBd.TipoBd.MySql:
							// Same pattern as MariaDB, with 8.4.0 as the fallback MySQL version
							// when detection throws.
							var v_versionMySql = ServerVersion.Create(8, 4, 0, Pomelo.EntityFrameworkCore.MySql.Infrastructure.ServerType.MySql);
							try
							{
								v_versionMySql = ServerVersion.AutoDetect(v_opciones.Conexion ?? "");
							}
							catch { }


							options.UseMySql(v_opciones.Conexion ?? "", v_versionMySql,
								mySqlOptions =>
								{
									if (v_opciones.EnsambladosDeMigracion.TryGetValue(v_opciones.Tipo, out string? v_ensamblado))
									{
										mySqlOptions.MigrationsAssembly(v_ensamblado);
									}

									if (v_opciones.NombreTablaMigraciones != null)
									{
										mySqlOptions.MigrationsHistoryTable(v_opciones.NombreTablaMigraciones, v_opciones.EsquemaTablaMigraciones);
									}

									mySqlOptions.UseQuerySplittingBehavior(v_opciones.DividirConsultas ? QuerySplittingBehavior.SplitQuery : QuerySplittingBehavior.SingleQuery);
								}
							);


							break;
					}

					((IDbContextOptionsBuilderInfrastructure)options).AddOrUpdateExtension(new ExtensionDeOpcionesDeContextoBd((ControladorBD)v_opciones.Tipo));

					// Sensitive data logging follows TrazarDatosSensibles, while detailed errors
					// are always on. The extension added just above carries Tipo cast by number to
					// ControladorBD, so Sqlite (2) becomes the member numbered 2; ContextoBd reads
					// it to pick model configurators.
					options.EnableSensitiveDataLogging(v_opciones.TrazarDatosSensibles);
					options.EnableDetailedErrors();
				}
			);

			// Each scope gets a UnidadDeTrabajoEF wrapping that scope's TContexto, so its
			// transactions run on the same context the scope's code uses.
			p_builder.Services.AddScoped<Dalrazo.Bd.Servicios.IUnidadDeTrabajo>( p_servicios => new UnidadDeTrabajoEF( p_servicios.GetRequiredService<TContexto>() ) );


			// Copies each property into the options-framework instance; EnsambladosDeMigracion is
			// a reference, so both instances share one dictionary.
			p_builder.Services.Configure<OpcionesContextoBd>(o =>
			{
				o.MigracionAutomatica = p_opciones.MigracionAutomatica;
				o.Conexion = p_opciones.Conexion;
				o.TrazarDatosSensibles = p_opciones.TrazarDatosSensibles;
				o.Tipo = p_opciones.Tipo;
				o.DividirConsultas = p_opciones.DividirConsultas;
				o.EnsambladosDeMigracion = p_opciones.EnsambladosDeMigracion;
				o.EsquemaTablaMigraciones = p_opciones.EsquemaTablaMigraciones;
				o.NombreTablaMigraciones = p_opciones.NombreTablaMigraciones;
			});
			// Exposes the options Value directly so the context callback above can resolve
			// OpcionesContextoBd.
			p_builder.Services.AddScoped(s => s.GetRequiredService<IOptions<OpcionesContextoBd>>().Value);

			// Decided once, at registration: when true, a process that migrates TContexto is
			// registered as a queued startup process, along with ServicioDeArranqueEncolado as a
			// hosted service.
			if (p_opciones.MigracionAutomatica)
			{
				p_builder.Services.AddScoped<IProcesoDeArranqueEncolado, ProcesoMigracionBaseDeDatos<TContexto>>();
				p_builder.Services.AddHostedService<ServicioDeArranqueEncolado>();
			}

			return p_builder;
		}

		
		public class OpcionesContextoBd
		{
			/// <summary>
			/// Values are explicit because Tipo is cast by number to ControladorBD; renumbering
			/// would change which configurators apply.
			/// </summary>
			public enum TipoBd
			{
				InMemory = 0,
				/// <summary>
				/// Dalrazo
				/// </summary>
				Dalrazo = 1,
				Sqlite = 2,
				Oracle = 3,
				PostgreSql = 4,
				SqlServer = 5,
				MySql = 6,
				MariaDb = 7
			}

			public TipoBd Tipo { get; set; }
			public string? Conexion { get; set; }
			public string? NombreTablaMigraciones { get; set; }
			public string? EsquemaTablaMigraciones { get; set; }
			public bool MigracionAutomatica { get; set; }
			public bool TrazarDatosSensibles { get; set; } = false;

			/// <summary>
			/// Keyed by engine, so one configuration can hold assemblies for several engines while
			/// only the entry for Tipo is used.
			/// </summary>
			public Dictionary<TipoBd, string> EnsambladosDeMigracion { get; set; } = new Dictionary<TipoBd, string>();

			public bool DividirConsultas { get; set; }
		}
	}
}
