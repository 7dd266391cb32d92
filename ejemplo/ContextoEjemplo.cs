/*
 * Example context that receives every configurator registered for its type through injection,
 * hands them to its base, and exposes products through Set<Producto>.
 */
namespace Ejemplo
{
	using System.Collections.Generic;
	using Microsoft.EntityFrameworkCore;
	using Dalrazo.EF.Servicios;

	public class ContextoEjemplo : ContextoBd<ContextoEjemplo>
	{
		public ContextoEjemplo(DbContextOptions<ContextoEjemplo> p_opciones, IEnumerable<IConfiguradorDeContextoBd<ContextoEjemplo>> p_configuradores)
			: base(p_opciones, p_configuradores)
		{
		}

		public DbSet<Producto> Productos => this.Set<Producto>();
	}
}
