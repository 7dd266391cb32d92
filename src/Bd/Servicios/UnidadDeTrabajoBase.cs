/*
 * Stores the transaction returned by the last Empieza or EmpiezaAsync and passes it to the
 * abstract hooks that subclasses implement to commit or roll back.
 */
namespace Dalrazo.Bd.Servicios
{
	using System.Data;
	using System.Threading.Tasks;

	public abstract class UnidadDeTrabajoBase : IUnidadDeTrabajo
	{
		/// <summary>
		/// Each Empieza overwrites this field and neither Valida nor Descarta clears it, so both
		/// need an earlier Empieza on the same instance.
		/// </summary>
		private IDbTransaction? transaccion;

		public void Empieza()
		{
			this.transaccion = this.EmpiezaTrasaccion();
		}

		public async Task EmpiezaAsync()
		{
			this.transaccion = await this.EmpiezaTrasaccionAsync();
		}

		public void Valida()
		{
			this.ValidaTransaccion(this.transaccion!);
		}

		/// <summary>
		/// Returns the hook's task directly instead of awaiting it.
		/// </summary>
		public Task ValidaAsync()
		{
			return this.ValidaTransaccionAsync(this.transaccion!);
		}

		public void Descarta()
		{
			this.DescartaTransaccion(this.transaccion!);
		}

		public Task DescartaAsync()
		{
			return this.DescartaTransaccionAsync(this.transaccion!);
		}

		protected abstract IDbTransaction EmpiezaTrasaccion();
		protected abstract Task<IDbTransaction> EmpiezaTrasaccionAsync();
		protected abstract void ValidaTransaccion(IDbTransaction transaccion);
		protected abstract Task ValidaTransaccionAsync(IDbTransaction transaccion);
		protected abstract void DescartaTransaccion(IDbTransaction transaccion);
		protected abstract Task DescartaTransaccionAsync(IDbTransaction transaccion);
	}
}
