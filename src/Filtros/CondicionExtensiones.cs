/*
 * Applies a Condicion to a queryable source as a LINQ filter. The three Filtrar overloads feed
 * into one another. The plain form picks Expresor as the expression builder. The next form uses
 * the element type itself as the cast type. The last form passes the predicate that the condition
 * builds to Queryable.Where, so the filter stays part of the query instead of running in memory.
 */
using System;
using System.Linq;
using System.Linq.Expressions;

namespace Dalrazo.Filtros
{
  public static class CondicionExtensiones
  {
    public static IQueryable<TObjeto> Filtrar<TObjeto>
      (
      this Condicion p_condicion,
      IQueryable<TObjeto> p_elementos
      )
    {
      return
        Filtrar<TObjeto, Expresor>
          (
          p_condicion,
          p_elementos
          );
    }

    public static IQueryable<TObjeto> Filtrar<TObjeto, TExpresor>
      (
      this Condicion p_condicion,
      IQueryable<TObjeto> p_elementos
      )
        where TExpresor : IExpresor, new()
    {
      return
        Filtrar<TObjeto, TExpresor>
          (
          p_condicion,
          p_elementos,
          typeof(TObjeto)
          );
    }

    public static IQueryable<TObjeto> Filtrar<TObjeto, TExpresor>
      (
      this Condicion p_condicion,
      IQueryable<TObjeto> p_elementos,
      Type p_tipoCast
      )
        where TExpresor : IExpresor, new()
    {
      return
        p_elementos
          .Where
            (
            p_condicion
              .DameExpresion
                <TObjeto, TExpresor>
                  (
                  p_tipoCast
                  )
            );
    }
  }
}
