/*
 * Extension methods that register EF services from an OpcionesDeInyeccionDeEF, given either
 * directly or through a ProveedorDeOpcionesDeInyeccion.
 */
namespace Dalrazo.Inyecciones.Configuraciones
{
	using Microsoft.EntityFrameworkCore;
	using Microsoft.Extensions.DependencyInjection;
	using Dalrazo.EF.Servicios;

	public static class ConfiguracionDeEF
	{
		public static void ConfiguraEF(
			this IServiceCollection p_servicios, 
			Dalrazo.EF.Configuraciones.OpcionesDeInyeccionDeEF p_opciones)
		{
			p_opciones.Configura(p_servicios);
		}
		public static void ConfiguraEF(
			this IServiceCollection p_servicios, 
			ProveedorDeOpcionesDeInyeccion p_opciones)
		{
			p_servicios.ConfiguraEF(p_opciones.EF());
		}

		/// <summary>
		/// Gets the EF options from the provider; when Dame returns null, it creates a new instance
		/// and hands it to Asigna, so later calls can get that same instance.
		/// </summary>
		public static Dalrazo.EF.Configuraciones.OpcionesDeInyeccionDeEF EF(
			this ProveedorDeOpcionesDeInyeccion p_proveedor)
		{
			var v_opciones = p_proveedor.Dame<Dalrazo.EF.Configuraciones.OpcionesDeInyeccionDeEF>();
			if (v_opciones == null)
			{
				v_opciones = new Dalrazo.EF.Configuraciones.OpcionesDeInyeccionDeEF();
				p_proveedor.Asigna(v_opciones);
			}
			return v_opciones;
		}
	}
}
