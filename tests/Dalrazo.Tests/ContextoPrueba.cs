/*
 * Test context like ContextoEjemplo: it takes every configurator registered for ContextoPrueba,
 * passes them to its base, and exposes Clientes.
 */
namespace Dalrazo.Tests
{
	using System.Collections.Generic;
	using Microsoft.EntityFrameworkCore;
	using Dalrazo.EF.Servicios;

	public class ContextoPrueba : ContextoBd<ContextoPrueba>
	{
		public ContextoPrueba(DbContextOptions<ContextoPrueba> p_opciones, IEnumerable<IConfiguradorDeContextoBd<ContextoPrueba>> p_configuradores)
			: base(p_opciones, p_configuradores)
		{
		}

		public DbSet<Cliente> Clientes => this.Set<Cliente>();
	}
}
