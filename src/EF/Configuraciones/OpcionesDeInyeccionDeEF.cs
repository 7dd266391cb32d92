/*
 * Stores EF registrations as deferred actions and replays them in insertion order when Configura
 * receives a service collection.
 */
namespace Dalrazo.EF.Configuraciones
{
	using System;
	using System.Collections.Generic;
	using Microsoft.EntityFrameworkCore;
	using Microsoft.Extensions.DependencyInjection;
	using Dalrazo.EF.Servicios;

	public class OpcionesDeInyeccionDeEF
	{
		private readonly List<Action<IServiceCollection>> registros = new List<Action<IServiceCollection>>();

		public OpcionesDeInyeccionDeEF AgregaContexto<TContexto>(string p_identificadorConexion) where TContexto : DbContext
		{
			// Each call adds a scoped IProveedorDeContexto for TContexto and the given connection
			// id; repeated calls add more providers, which IdentificadorConexion tells apart.
			this.registros.Add(p_servicios => p_servicios.AddScoped<IProveedorDeContexto>(
				p_proveedor => new ProveedorDeContexto<TContexto>(p_identificadorConexion, p_proveedor)));
			return this;
		}

		public void Configura(IServiceCollection p_servicios)
		{
			foreach (var v_registro in this.registros)
			{
				v_registro(p_servicios);
			}
		}
	}
}
