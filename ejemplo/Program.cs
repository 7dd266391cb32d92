/*
 * Runs the example end to end: it registers a products configurator for each controller value and
 * starts the host. Then, in one scope, it commits three products, rolls back a fourth and prints a
 * filtered, sorted list.
 */
using System;
using System.Linq;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Dalrazo.Bd.Modelos;
using Dalrazo.Bd.Servicios;
using Dalrazo.Configuraciones;
using Dalrazo.EF.Servicios;
using Dalrazo.Filtros;
using Ejemplo;

// El papel del programa anfitrión: configura la base de datos, arranca el host (que la migra) y la usa.
var v_builder = Host.CreateApplicationBuilder(new HostApplicationBuilderSettings { Args = args, ContentRootPath = AppContext.BaseDirectory });
v_builder.ConfiguraBaseDeDatos<ContextoEjemplo>();
// Every value is registered, so whichever controller is selected finds its configurator; the
// database tests expect only the matching one to be applied.
foreach (var v_controlador in Enum.GetValues<ControladorBD>())
{
	v_builder.Services.AddSingleton<IConfiguradorDeContextoBd<ContextoEjemplo>>(new ConfiguradorProductos(v_controlador));
}

using var v_host = v_builder.Build();
await v_host.StartAsync();

using (var v_ambito = v_host.Services.CreateScope())
{
	var v_contexto = v_ambito.ServiceProvider.GetRequiredService<ContextoEjemplo>();
	var v_unidad = v_ambito.ServiceProvider.GetRequiredService<IUnidadDeTrabajo>();
	// The configurator turns off Id generation, so ids continue from the current maximum; the
	// nullable cast gives null on an empty table, and the ids become 1, 2 and 3.
	var v_id = v_contexto.Productos.Max(p_producto => (int?)p_producto.Id) ?? 0;

	await v_unidad.EmpiezaAsync();
	v_contexto.Productos.AddRange(
		new Producto { Id = ++v_id, Nombre = "Manzana", Unidades = 12 },
		new Producto { Id = ++v_id, Nombre = "Mango", Unidades = 3 },
		new Producto { Id = ++v_id, Nombre = "Pera", Unidades = 30 });
	await v_contexto.SaveChangesAsync();
	await v_unidad.ValidaAsync();

	// Rows saved between Empieza and Descarta are expected to be gone afterwards, as in the
	// unit-of-work test.
	await v_unidad.EmpiezaAsync();
	v_contexto.Productos.Add(new Producto { Id = ++v_id, Nombre = "Descartado", Unidades = 3 });
	await v_contexto.SaveChangesAsync();
	await v_unidad.DescartaAsync();

	// The field and text can be set in configuration; the default m% contains %, so Condicion
	// builds a pattern node.
	var v_condicion = new Condicion(v_builder.Configuration["campo"] ?? "Nombre", v_builder.Configuration["texto"] ?? "m%");
	var v_ordenacion = new Ordenacion(
		new CriterioOrdenacion("Nombre", TipoOrdenacion.Ascendente),
		new CriterioOrdenacion("Id", TipoOrdenacion.Descendente));
	foreach (var v_producto in v_ordenacion.Ordenar(v_condicion.Filtrar<Producto, ExpresorEF>(v_contexto.Productos)))
	{
		Console.WriteLine($"{v_producto.Id} {v_producto.Nombre} {v_producto.Unidades}");
	}
}

await v_host.StopAsync();
