/*
 * Filter on a single field. The constructor picks a pattern node when the text holds % or _, and a
 * literal node otherwise. DameExpresion builds the member access for the field, lets the node
 * drive the expresor, and wraps the resulting Expr in a lambda over the same parameter.
 */
using System;
using System.Linq.Expressions;

namespace Dalrazo.Filtros
{
  public class Condicion
  {
    private readonly string campo;

    private readonly bool sensibleMayusculas;

    private readonly NodoFiltro nodo;

    public Condicion
      (
      string p_campo,
      string p_texto,
      bool p_sensibleMayusculas = false
      )
    {
      campo = p_campo;
      sensibleMayusculas = p_sensibleMayusculas;
      // Example: "_U%" and "%na" become pattern nodes, while "ana" and "30" become literal nodes.
      nodo =
        p_texto.IndexOfAny(new[] { '%', '_' }) >= 0
          ? new NodoFiltroPatron { Texto = p_texto }
          : new NodoFiltroLiteral { Texto = p_texto };
    }

    public Expression<Func<TObjeto, bool>> DameExpresion<TObjeto, TExpresor>
      (
      Type p_tipoCast
      )
        where TExpresor : IExpresor, new()
    {
      var param =
        Expression.Parameter(typeof(TObjeto));

      var expresor =
        new TExpresor
        {
          Propiedad =
            Ordenacion
              .GeneraExpressionMiembro<TObjeto, TExpresor>
                (
                p_tipoCast,
                param,
                campo
                ),
          SensibleMayusculas =
            sensibleMayusculas
        };

      // The node calls back the Visita overload for its own type, and that overload sets
      // expresor.Expr.
      nodo.Acepta(expresor);

      return
        Expression
          .Lambda<Func<TObjeto, bool>>
            (
            expresor.Expr,
            param
            );
    }
  }
}
