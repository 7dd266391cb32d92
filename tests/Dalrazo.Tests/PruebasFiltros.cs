/*
 * Filter and sort tests over the four-client fixture, run both in memory and through EF on SQLite.
 * They cover literals, patterns, case sensitivity, numeric and nested fields, casting, and
 * ordering by several keys.
 */
namespace Dalrazo.Tests
{
	using System.Linq;
	using Microsoft.EntityFrameworkCore;
	using Microsoft.Extensions.DependencyInjection;
	using Xunit;
	using Dalrazo.Filtros;

	public class PruebasFiltros
	{
		/// <summary>
		/// Projects to ids, so assertions compare plain arrays in query order.
		/// </summary>
		private static int[] Ids(IQueryable<Cliente> p_clientes) => p_clientes.Select(p_cliente => p_cliente.Id).ToArray();

		[Fact]
		public void FiltraEnMemoria()
		{
			var v_clientes = Anfitrion.Clientes().AsQueryable();

			// A literal is case-insensitive by default, so it matches Ana and ANA.
			Assert.Equal(new[] { 1, 2 }, Ids(new Condicion("Nombre", "ana").Filtrar(v_clientes)));
			Assert.Equal(new[] { 2 }, Ids(new Condicion("Nombre", "ANA", true).Filtrar(v_clientes)));
			// ^.U.*$ ignoring case matches only Luis; when case matters, no name has an uppercase
			// U in second place.
			Assert.Equal(new[] { 3 }, Ids(new Condicion("Nombre", "_U%").Filtrar(v_clientes)));
			Assert.Empty(new Condicion("Nombre", "_U%", true).Filtrar(v_clientes));
			// Edad is an int, so "30" is converted and compared with ==, giving ids 1 and 3.
			Assert.Equal(new[] { 1, 3 }, Ids(new Condicion("Edad", "30").Filtrar(v_clientes)));
			// A dotted path reaches through the anonymous wrapper to Cliente.Nombre.
			Assert.Equal(new[] { 3 }, Ids(new Condicion("Cliente.Nombre", "luis").Filtrar(v_clientes.Select(p_cliente => new { Cliente = p_cliente })).Select(p_p => p_p.Cliente)));
		}

		[Fact]
		public void FiltraConEF()
		{
			using var v_host = Anfitrion.CreaSqlite();
			using var v_ambito = v_host.Services.CreateScope();
			var v_clientes = Anfitrion.CreaClientes(v_ambito).Clientes;

			var v_patron = new Condicion("Nombre", "%na").Filtrar<Cliente, ExpresorEF>(v_clientes);
			Assert.Contains("LIKE", v_patron.ToQueryString());
			Assert.Equal(new[] { 1, 2 }, Ids(v_patron));
			// _5 on the int Edad matches only 35, which is client 2.
			Assert.Equal(new[] { 2 }, Ids(new Condicion("Edad", "_5").Filtrar<Cliente, ExpresorEF>(v_clientes)));
			// Items typed as object are cast to Cliente before Nombre is read.
			Assert.Equal(new[] { 3 }, new Condicion("Nombre", "L%").Filtrar<object, ExpresorEF>(v_clientes, typeof(Cliente)).Cast<Cliente>().Select(p_cliente => p_cliente.Id).ToArray());
		}

		[Fact]
		public void OrdenaPorVariosCriterios()
		{
			// Age 30 ties Ana and Luis, and Nombre descending puts Luis first, giving 3, 1, 2, 4
			// both in memory and in SQLite.
			var v_ordenacion = new Ordenacion(
				new CriterioOrdenacion("Edad", TipoOrdenacion.Ascendente),
				new CriterioOrdenacion("Nombre", TipoOrdenacion.Descendente));
			using var v_host = Anfitrion.CreaSqlite();
			using var v_ambito = v_host.Services.CreateScope();

			Assert.Equal(new[] { 3, 1, 2, 4 }, Ids(v_ordenacion.Ordenar(Anfitrion.Clientes().AsQueryable())));
			Assert.Equal(new[] { 3, 1, 2, 4 }, Ids(v_ordenacion.Ordenar(Anfitrion.CreaClientes(v_ambito).Clientes)));

			var v_sinOrden = Anfitrion.Clientes().AsQueryable();
			// With no criteria, Ordenar returns the same instance it was given.
			Assert.Same(v_sinOrden, new Ordenacion().Ordenar(v_sinOrden));
		}
	}
}
