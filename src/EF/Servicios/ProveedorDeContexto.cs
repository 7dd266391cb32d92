/*
 * Pairs a connection identifier with a service provider and hands out a T context from it on
 * request.
 */
namespace Dalrazo.EF.Servicios
{
	using System;
	using Microsoft.EntityFrameworkCore;
	using Microsoft.Extensions.DependencyInjection;

	public class ProveedorDeContexto<T> : IProveedorDeContexto where T : DbContext
	{
		public string IdentificadorConexion {get;}

		public ProveedorDeContexto(string p_identificadorConexion, IServiceProvider p_servicios)
		{
			IdentificadorConexion = p_identificadorConexion;
			this.servicios = p_servicios;
		}

		/// <summary>
		/// Each call resolves T again, so whether the same instance comes back depends on how T is
		/// registered in that provider.
		/// </summary>
		public DbContext DameContexto()
		{
			return servicios.GetRequiredService<T>();
		}

		private readonly IServiceProvider servicios;
	}
}
