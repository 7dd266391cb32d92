/*
 * Applies an Ordenacion's criteria to a queryable source as a chain of ordering calls. Each
 * criterion name becomes a member-access lambda through Ordenacion.GeneraExpressionMiembro, always
 * with ExpresorEF, boxed to object so every key fits one lambda type. The first criterion starts
 * the order with OrderBy or OrderByDescending, and each later one extends it with ThenBy or
 * ThenByDescending, so the array order sets the priority.
 */
using System;
using System.Linq;
using System.Linq.Expressions;

namespace Dalrazo.Filtros
{
  public static class OrdenacionExtensiones
  {
    public static IQueryable<TObjeto> Ordenar<TObjeto>
      (
      this Ordenacion p_ordenacion,
      IQueryable<TObjeto> p_elementos
      )
    {
      return
        Ordenar
          (
          p_ordenacion,
          p_elementos,
          typeof(TObjeto)
          );
    }

    public static IQueryable<TObjeto> Ordenar<TObjeto>
      (
      this Ordenacion p_ordenacion,
      IQueryable<TObjeto> p_elementos,
      Type p_tipoCast
      )
    {
      // With no criteria the source comes back unchanged, which also keeps criterios[0] below from
      // being read on an empty array.
      if(p_ordenacion.Criterios.Length == 0)
      {
        return
          p_elementos;
      }

      var criterios =
        p_ordenacion
          .Criterios.Select
            (
            p_criterio =>
            {
              var param =
                Expression.Parameter(typeof(TObjeto));

              // The conversion to object lets keys of different types share Func<TObjeto, object>.
              // For example, criteria Nombre ascending then Fecha descending become roughly
              // OrderBy(x => (object)x.Nombre).ThenByDescending(x => (object)x.Fecha).
              var func =
                Expression
                  .Lambda<Func<TObjeto, object>>
                    (
                    Expression
                      .Convert
                      (
                      Ordenacion
                        .GeneraExpressionMiembro<TObjeto, ExpresorEF>
                        (
                        p_tipoCast,
                        param,
                        p_criterio.Nombre
                        ),
                      typeof(object)
                      ),
                    param
                    );

              return
                new Criterio<TObjeto>
                {
                  Tipo =
                     p_criterio.Tipo,
                  Func =
                     func
                };
            }
            )
            .ToArray();

      var criterio =
        criterios[0];

      // A Tipo other than Ascendente or Descendente throws NotSupportedException, here and in the
      // loop for later criteria.
      IOrderedQueryable<TObjeto> expr =
        criterio.Tipo switch
        {
          TipoOrdenacion.Ascendente =>
            p_elementos
              .OrderBy
                (
                criterio.Func
                ),
          TipoOrdenacion.Descendente =>
            p_elementos
              .OrderByDescending
                (
                criterio.Func
                ),
          _ =>
            throw new NotSupportedException()
        };

      for (var i = 1; i < criterios.Length; ++i)
      {
        criterio =
          criterios[i];

        expr =
          criterio.Tipo switch
          {
            TipoOrdenacion.Ascendente =>
              expr
                .ThenBy
                  (
                  criterio.Func
                  ),
            TipoOrdenacion.Descendente =>
              expr
                .ThenByDescending
                  (
                  criterio.Func
                  ),
            _ =>
              throw new NotSupportedException()
          };
      }

      return
        expr;
    }

    /// <summary>
    /// Pairs a criterion's direction with its key lambda between the projection step and the
    /// ordering loop.
    /// </summary>
    private class Criterio<TObjeto>
    {
      public TipoOrdenacion Tipo
      {
        get;
        set;
      }

      public Expression<Func<TObjeto, object>> Func
      {
        get; set;
      }
    }
  }
}
