/*
 * Adapts a DbContext to the unit-of-work base by driving EF's own transaction. The start methods
 * begin a transaction on the context and return its underlying ADO.NET transaction. Commit and
 * rollback go through the context's CurrentTransaction, not through the object passed in, which is
 * only disposed afterwards.
 */
namespace Dalrazo.EF.Servicios
{
	using System;
	using System.Data;
	using System.Threading.Tasks;
	using Microsoft.EntityFrameworkCore;
	using Microsoft.EntityFrameworkCore.Storage;
	using Dalrazo.Bd.Servicios;


	public class UnidadDeTrabajoEF : UnidadDeTrabajoBase
	{
		private readonly DbContext contexto;

		public UnidadDeTrabajoEF(DbContext p_contexto)
		{
			this.contexto = p_contexto;
		}

		/// <summary>
		/// Needs a transaction opened by EmpiezaTrasaccion to still be current on the context;
		/// otherwise CurrentTransaction is null.
		/// </summary>
		protected override void DescartaTransaccion(IDbTransaction transaccion)
		{
			contexto.Database.CurrentTransaction.Rollback();
			transaccion.Dispose();
		}

		protected override async Task DescartaTransaccionAsync(IDbTransaction transaccion)
		{
			await contexto.Database.CurrentTransaction.RollbackAsync();
			transaccion.Dispose();
		}

		protected override IDbTransaction EmpiezaTrasaccion()
        {
            contexto.Database.BeginTransaction();
			// The base class works with IDbTransaction, so EF's transaction is unwrapped to its
			// DbTransaction.
			return contexto.Database.CurrentTransaction.GetDbTransaction();
        }
        
		protected override async Task<IDbTransaction> EmpiezaTrasaccionAsync()
		{
			await contexto.Database.BeginTransactionAsync();
			return contexto.Database.CurrentTransaction.GetDbTransaction();
		}
        
		protected override void ValidaTransaccion(IDbTransaction transaccion)
        {
			contexto.Database.CurrentTransaction.Commit();
            transaccion.Dispose();
        }
        
		protected override async Task ValidaTransaccionAsync(IDbTransaction transaccion)
		{
			await contexto.Database.CurrentTransaction.CommitAsync();
			transaccion.Dispose();
		}
    }

}
