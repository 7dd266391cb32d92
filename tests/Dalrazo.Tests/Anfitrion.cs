/*
 * CreaSqlite and the fixture helpers build on Crea. Each SQLite host gets its own temporary file
 * and a migrations table named Historial. The four clients are shared by the filter tests and the
 * database tests.
 */
namespace Dalrazo.Tests
{
	using System;
	using System.Collections.Generic;
	using System.IO;
	using Microsoft.Extensions.Configuration;
	using Microsoft.Extensions.DependencyInjection;
	using Microsoft.Extensions.Hosting;
	using Dalrazo.Bd.Modelos;
	using Dalrazo.Configuraciones;
	using Dalrazo.EF.Servicios;
	using static Dalrazo.Configuraciones.ConfiguracionesContextoBd;

	/// <summary>
	/// Crea el host como lo haría un programa: configuración, ConfiguraBaseDeDatos y los configuradores de ContextoPrueba.
	/// </summary>
	public static class Anfitrion
	{
		/// <summary>
		/// A null p_clave makes the root of the configuration the source, and p_ajuste overrides
		/// the values that were read, as one test checks.
		/// </summary>
		public static IHost Crea(
			Dictionary<string, string?> p_configuracion,
			Action<OpcionesContextoBd>? p_ajuste = null,
			string? p_clave = "BaseDeDatos",
			Action<HostApplicationBuilder>? p_servicios = null)
		{
			var v_builder = Host.CreateApplicationBuilder();
			v_builder.Configuration.AddInMemoryCollection(p_configuracion);
			v_builder.ConfiguraBaseDeDatos<ContextoPrueba>(p_ajuste, p_clave);
			foreach (var v_controlador in new[] { ControladorBD.Sqlite, ControladorBD.Oracle, ControladorBD.Dalrazo })
			{
				v_builder.Services.AddSingleton<IConfiguradorDeContextoBd<ContextoPrueba>>(new ConfiguradorClientes(v_controlador));
			}
			// Runs after the database setup and the configurators, so tests can add services such
			// as ConfiguraEF on top.
			p_servicios?.Invoke(v_builder);
			return v_builder.Build();
		}

		public static IHost CreaSqlite(bool p_migracionAutomatica = false)
		{
			// A new GUID on each call keeps each host's database file separate.
			var v_fichero = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".db");
			return Crea(new Dictionary<string, string?>
			{
				["BaseDeDatos:Tipo"] = "Sqlite",
				["BaseDeDatos:Conexion"] = "Data Source=" + v_fichero,
				["BaseDeDatos:NombreTablaMigraciones"] = "Historial",
				["BaseDeDatos:MigracionAutomatica"] = p_migracionAutomatica.ToString()
			});
		}

		/// <summary>
		/// Two names differ only by case and two clients share age 30; the case tests and the
		/// tie-ordering test rely on this.
		/// </summary>
		public static Cliente[] Clientes() => new[]
		{
			new Cliente { Id = 1, Nombre = "Ana", Edad = 30 },
			new Cliente { Id = 2, Nombre = "ANA", Edad = 35 },
			new Cliente { Id = 3, Nombre = "Luis", Edad = 30 },
			new Cliente { Id = 4, Nombre = "Eva", Edad = 41 }
		};

		public static ContextoPrueba CreaClientes(IServiceScope p_ambito)
		{
			var v_contexto = p_ambito.ServiceProvider.GetRequiredService<ContextoPrueba>();
			// EnsureCreated builds the schema straight from the model, without migrations; the
			// returned context belongs to p_ambito, so callers keep working in that scope.
			v_contexto.Database.EnsureCreated();
			v_contexto.Clientes.AddRange(Clientes());
			v_contexto.SaveChanges();
			return v_contexto;
		}
	}
}
