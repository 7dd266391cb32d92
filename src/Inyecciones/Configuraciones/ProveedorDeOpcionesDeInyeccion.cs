/*
 * Keyed by the exact type argument: Dame<T> returns only what Asigna<T> stored under that same T,
 * or null, and a later Asigna replaces the earlier value.
 */
namespace Dalrazo.Inyecciones.Configuraciones
{
	using System;
	using System.Collections.Generic;

	/// <summary>
	/// Guarda unas opciones de inyección por cada tipo.
	/// </summary>
	public class ProveedorDeOpcionesDeInyeccion
	{
		private readonly Dictionary<Type, object> opciones = new Dictionary<Type, object>();

		public T? Dame<T>() where T : class
		{
			return this.opciones.TryGetValue(typeof(T), out var v_opciones) ? (T)v_opciones : null;
		}

		public void Asigna<T>(T p_opciones) where T : class
		{
			this.opciones[typeof(T)] = p_opciones;
		}
	}
}
