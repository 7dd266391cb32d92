/*
 * Integration tests of the database setup, with hosts built through Anfitrion. They cover the
 * provider chosen for each TipoBd and relational options read from a section or the root. They
 * also cover an error that surfaces when the context is requested, per-controller configurators,
 * commit and rollback, migration at startup, and context providers from the EF injection options.
 */
namespace Dalrazo.Tests
{
	using System.Collections.Generic;
	using System.Linq;
	using System.Threading.Tasks;
	using Microsoft.EntityFrameworkCore;
	using Microsoft.EntityFrameworkCore.Infrastructure;
	using Microsoft.EntityFrameworkCore.Migrations;
	using Microsoft.Extensions.DependencyInjection;
	using Microsoft.Extensions.Hosting;
	using Xunit;
	using Dalrazo.Bd.Servicios;
	using Dalrazo.EF.Servicios;
	using Dalrazo.Inyecciones.Configuraciones;
	using static Dalrazo.Configuraciones.ConfiguracionesContextoBd;
	using static Dalrazo.Configuraciones.ConfiguracionesContextoBd.OpcionesContextoBd;

	public class PruebasBaseDeDatos
	{
		/// <summary>
		/// Opens a new scope, which is not disposed here, and resolves ContextoPrueba from it, so
		/// the test gets a context apart from any it already holds.
		/// </summary>
		private static ContextoPrueba Contexto(IHost p_host)
		{
			return p_host.Services.CreateScope().ServiceProvider.GetRequiredService<ContextoPrueba>();
		}

		/// <summary>
		/// Each BaseDeDatos key should reach EF: the provider, the migrations history table, the
		/// migrations assembly listed under its Sqlite entry, split queries and sensitive data
		/// logging.
		/// </summary>
		[Fact]
		public void LaSeccionBaseDeDatosDaProveedorTablaYEnsamblado()
		{
			using var v_host = Anfitrion.Crea(new Dictionary<string, string?>
			{
				["BaseDeDatos:Tipo"] = "Sqlite",
				["BaseDeDatos:Conexion"] = "Data Source=:memory:",
				["BaseDeDatos:NombreTablaMigraciones"] = "Historial",
				["BaseDeDatos:EnsambladosDeMigracion:Sqlite"] = "Dalrazo.Tests",
				["BaseDeDatos:DividirConsultas"] = "true",
				["BaseDeDatos:TrazarDatosSensibles"] = "true"
			});
			var v_contexto = Contexto(v_host);
			// These are the options the context was built with, read from its internal services.
			var v_opciones = v_contexto.GetService<IDbContextOptions>();
			var v_relacional = RelationalOptionsExtension.Extract(v_opciones);

			Assert.Equal("Microsoft.EntityFrameworkCore.Sqlite", v_contexto.Database.ProviderName);
			Assert.Equal("Historial", v_relacional.MigrationsHistoryTableName);
			Assert.Equal("Dalrazo.Tests", v_relacional.MigrationsAssembly);
			Assert.Equal(QuerySplittingBehavior.SplitQuery, v_relacional.QuerySplittingBehavior);
			Assert.True(v_opciones.FindExtension<CoreOptionsExtension>()!.IsSensitiveDataLoggingEnabled);
			// The parsed OpcionesContextoBd is also expected among the context's services, with
			// Tipo set to Sqlite.
			Assert.Equal(TipoBd.Sqlite, v_contexto.GetService<OpcionesContextoBd>().Tipo);
		}

		/// <summary>
		/// With a null key the root is read, and the adjustment runs after reading, so DelAjuste
		/// wins over DeLaRaiz while Tipo still comes from the root.
		/// </summary>
		[Fact]
		public void SinClaveSeLeeLaRaizYElAjusteManda()
		{
			using var v_host = Anfitrion.Crea(
				new Dictionary<string, string?> { ["Tipo"] = "Sqlite", ["NombreTablaMigraciones"] = "DeLaRaiz" },
				p_opciones => p_opciones.NombreTablaMigraciones = "DelAjuste",
				null);
			var v_contexto = Contexto(v_host);

			Assert.Equal("Microsoft.EntityFrameworkCore.Sqlite", v_contexto.Database.ProviderName);
			Assert.Equal("DelAjuste", RelationalOptionsExtension.Extract(v_contexto.GetService<IDbContextOptions>()).MigrationsHistoryTableName);
		}

		/// <summary>
		/// Dalrazo maps to the Oracle provider, MariaDb shares Pomelo with MySql, and InMemory
		/// needs no connection string.
		/// </summary>
		[Theory]
		[InlineData(TipoBd.InMemory, null, "Microsoft.EntityFrameworkCore.InMemory")]
		[InlineData(TipoBd.Sqlite, "Data Source=:memory:", "Microsoft.EntityFrameworkCore.Sqlite")]
		[InlineData(TipoBd.PostgreSql, "Host=127.0.0.1;Port=1", "Npgsql.EntityFrameworkCore.PostgreSQL")]
		[InlineData(TipoBd.MySql, "Server=127.0.0.1;Port=1", "Pomelo.EntityFrameworkCore.MySql")]
		[InlineData(TipoBd.MariaDb, "Server=127.0.0.1;Port=1", "Pomelo.EntityFrameworkCore.MySql")]
		[InlineData(TipoBd.SqlServer, "Server=127.0.0.1,1", "Microsoft.EntityFrameworkCore.SqlServer")]
		[InlineData(TipoBd.Oracle, "Data Source=127.0.0.1:1/XE", "Oracle.EntityFrameworkCore")]
		[InlineData(TipoBd.Dalrazo, "Data Source=127.0.0.1:1/XE", "Oracle.EntityFrameworkCore")]
		public void CadaTipoEligeSuProveedor(TipoBd p_tipo, string? p_conexion, string p_proveedor)
		{
			using var v_host = Anfitrion.Crea(new Dictionary<string, string?>(), p_opciones =>
			{
				p_opciones.Tipo = p_tipo;
				p_opciones.Conexion = p_conexion;
			});
			var v_contexto = Contexto(v_host);

			Assert.Equal(p_proveedor, v_contexto.Database.ProviderName);
			// For these types the test also requires the create script to contain CREATE TABLE;
			// GenerateCreateScript builds SQL from the model without running it.
			if (p_tipo is TipoBd.SqlServer or TipoBd.Oracle or TipoBd.Dalrazo)
			{
				Assert.Contains("CREATE TABLE", v_contexto.Database.GenerateCreateScript());
			}
		}

		[Fact]
		public void ElErrorAlConfigurarElProveedorLlegaAQuienPideElContexto()
		{
			// Oracle with no Conexion: Build succeeds, and the ArgumentException or a subtype
			// appears only when the context is resolved.
			using var v_host = Anfitrion.Crea(new Dictionary<string, string?> { ["BaseDeDatos:Tipo"] = "Oracle" });

			Assert.ThrowsAny<System.ArgumentException>(() => Contexto(v_host));
		}

		[Theory]
		[InlineData(TipoBd.Sqlite)]
		[InlineData(TipoBd.Oracle)]
		[InlineData(TipoBd.Dalrazo)]
		public void SoloSeAplicaElConfiguradorDeSuControlador(TipoBd p_tipo)
		{
			using var v_host = Anfitrion.Crea(new Dictionary<string, string?>(), p_opciones =>
			{
				p_opciones.Tipo = p_tipo;
				// The Oracle-based types get a connection string, which the error test shows they
				// need, although this test only builds the model.
				p_opciones.Conexion = p_tipo == TipoBd.Sqlite ? "Data Source=:memory:" : "Data Source=127.0.0.1:1/XE";
			});

			// Only the configurator whose controller matches the chosen type sets the table, so
			// the name is ClientesSqlite, ClientesOracle or ClientesDalrazo.
			Assert.Equal("Clientes" + p_tipo, Contexto(v_host).Model.FindEntityType(typeof(Cliente))!.GetTableName());
		}

		/// <summary>
		/// Rows 10 and 12 are committed and survive, while rows 11 and 13 are rolled back and
		/// vanish, even though SaveChanges had already sent them.
		/// </summary>
		[Fact]
		public async Task LaUnidadDeTrabajoValidaYDescarta()
		{
			using var v_host = Anfitrion.CreaSqlite();
			using var v_ambito = v_host.Services.CreateScope();
			var v_contexto = Anfitrion.CreaClientes(v_ambito);
			// Resolved in the same scope as the context, which the rollback assertions depend on.
			var v_unidad = v_ambito.ServiceProvider.GetRequiredService<IUnidadDeTrabajo>();

			v_unidad.Empieza();
			v_contexto.Clientes.Add(new Cliente { Id = 10, Nombre = "Validado" });
			v_contexto.SaveChanges();
			v_unidad.Valida();

			v_unidad.Empieza();
			v_contexto.Clientes.Add(new Cliente { Id = 11, Nombre = "Descartado" });
			v_contexto.SaveChanges();
			v_unidad.Descarta();

			await v_unidad.EmpiezaAsync();
			v_contexto.Clientes.Add(new Cliente { Id = 12, Nombre = "ValidadoAsync" });
			await v_contexto.SaveChangesAsync();
			await v_unidad.ValidaAsync();

			await v_unidad.EmpiezaAsync();
			v_contexto.Clientes.Add(new Cliente { Id = 13, Nombre = "DescartadoAsync" });
			await v_contexto.SaveChangesAsync();
			await v_unidad.DescartaAsync();

			// A context from a new scope reads what the database holds after the four
			// transactions.
			var v_ids = Contexto(v_host).Clientes.Where(p_cliente => p_cliente.Id >= 10).Select(p_cliente => p_cliente.Id).ToArray();
			Assert.Equal(new[] { 10, 12 }, v_ids);
		}

		[Theory]
		[InlineData(true)]
		[InlineData(false)]
		public async Task ElArranqueMigraSoloConMigracionAutomatica(bool p_migracionAutomatica)
		{
			using var v_host = Anfitrion.CreaSqlite(p_migracionAutomatica);
			// Starting the host runs the startup services; the history table exists afterwards
			// only when MigracionAutomatica was true.
			await v_host.StartAsync();

			// Exists checks for the migrations history table, which CreaSqlite names Historial.
			Assert.Equal(p_migracionAutomatica, Contexto(v_host).GetService<IHistoryRepository>().Exists());
			await v_host.StopAsync();
		}

		[Fact]
		public void ElProveedorDeContextoDaElContextoDeSuConexion()
		{
			var v_proveedor = new ProveedorDeOpcionesDeInyeccion();
			v_proveedor.EF().AgregaContexto<ContextoPrueba>("principal");
			// EF() has to return one stored options object, so the registration added above is the
			// one ConfiguraEF later replays.
			Assert.Same(v_proveedor.EF(), v_proveedor.EF());

			using var v_host = Anfitrion.Crea(new Dictionary<string, string?> { ["BaseDeDatos:Tipo"] = "InMemory" },
				p_servicios: p_builder => p_builder.Services.ConfiguraEF(v_proveedor));
			using var v_ambito = v_host.Services.CreateScope();
			var v_proveedorDeContexto = v_ambito.ServiceProvider.GetServices<IProveedorDeContexto>().Single(p_p => p_p.IdentificadorConexion == "principal");

			// The provider returns the scope's own ContextoPrueba instance, not a new one.
			Assert.Same(v_ambito.ServiceProvider.GetRequiredService<ContextoPrueba>(), v_proveedorDeContexto.DameContexto());
		}
	}
}
