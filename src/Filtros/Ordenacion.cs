/*
 * Holds sort criteria in the given order and builds member-access expressions from dotted property
 * paths; Condicion also uses these expressions.
 */
using System;
using System.Linq.Expressions;

namespace Dalrazo.Filtros
{
  public class Ordenacion
  {
    public Ordenacion(params CriterioOrdenacion[] p_criterios)
    {
      Criterios = p_criterios;
    }

    public CriterioOrdenacion[] Criterios
    {
      get;
    }

    public static MemberExpression GeneraExpressionMiembro<TObjeto, TExpresor>
      (
      Type p_tipoCast,
      ParameterExpression p_parametro,
      string p_nombre
      )
    {
      // Casts the parameter only when a different type is requested, as when items typed as object
      // are filtered as Cliente.
      var expr =
        p_tipoCast == typeof(TObjeto)
          ? (Expression) p_parametro
          : Expression.Convert(p_parametro, p_tipoCast);

      // Example: "Cliente.Nombre" gives p.Cliente.Nombre; an unknown name makes
      // Expression.Property throw.
      foreach(var parte in p_nombre.Split('.'))
      {
        expr =
          Expression
            .Property
              (
              expr,
              parte
              );
      }

      return
        (MemberExpression) expr;
    }
  }
}
