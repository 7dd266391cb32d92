/*
 * Turns pattern and literal filter nodes into expressions that Entity Framework Core can
 * translate, storing each result in Expr. Both visits read the shared Propiedad and
 * SensibleMayusculas state. When a string property is compared case-insensitively, both the
 * property and the searched text are upper-cased so that case is ignored.
 */
using System;
using System.Linq.Expressions;
using System.Reflection;
using Microsoft.EntityFrameworkCore;

namespace Dalrazo.Filtros
{
  public class ExpresorEF :
    Expresor
  {
    /// <summary>
    /// Resolved once through reflection because DbFunctionsExtensions.Like is an extension method
    /// and must be called explicitly as a static method in an expression tree.
    /// </summary>
    private static readonly MethodInfo LikeMethodInfo =
      typeof(DbFunctionsExtensions)
      .GetMethod
        (
        "Like",
        BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic,
        null,
        new Type[]
          {
          typeof(DbFunctions),
          typeof(string),
          typeof(string)
          },
        Array.Empty<ParameterModifier>()
        );

    private static readonly MethodInfo ToUpperMethodInfo =
      typeof(string)
      .GetMethod("ToUpper", Type.EmptyTypes);

    private static readonly MethodInfo ToStringMethodInfo =
      typeof(object)
      .GetMethod("ToString", Type.EmptyTypes);
  
    public override void Visita(NodoFiltroPatron p_nodo)
    {
      var constante =
        Expression
          .Constant
            (
            Propiedad.Type.IsAssignableTo(typeof(string)) && !SensibleMayusculas ? p_nodo.Texto.ToUpper() : p_nodo.Texto,
            typeof(string)
            );

      var expProp=
        (Expression) Propiedad;
    
      if(Propiedad.Type.IsAssignableTo(typeof(string)))
      {
        if(!SensibleMayusculas)
        {
          expProp = Expression.Call(expProp, ToUpperMethodInfo);
        }
      }
      else
      {
        // Non-string properties are matched through their ToString form, so the pattern applies to
        // their text, and the pattern itself is left as written in that case.
        expProp=Expression.Call(expProp, ToStringMethodInfo);
      }

      // The DbFunctions argument is a typed null because the call is only meant to be translated
      // into SQL LIKE, not executed.
      Expr =
        Expression
          .Call
            (LikeMethodInfo, Expression.Convert(Expression.Constant(null), typeof(DbFunctions)), expProp, constante);
    }

    public override void Visita(NodoFiltroLiteral p_nodo)
    {
      var texto =
        Propiedad.Type.IsAssignableTo(typeof(string)) && !SensibleMayusculas ? p_nodo.Texto.ToUpper() : p_nodo.Texto;

      // The converted value is cast to the property's type because Expression.Equal needs both
      // operands to have the same type.
      var cons =
        Expression
          .Convert
            (
            Expression
              .Constant(Convertidor(texto)),
            Propiedad.Type
            );

      var expProp =
        (Expression) Propiedad;

      if(Propiedad.Type.IsAssignableTo(typeof(string)) && !SensibleMayusculas)
      {
        expProp=Expression.Call(expProp, ToUpperMethodInfo);
      }

      Expr =
        Expression
          .Equal
            (
            expProp,
            cons
            );
    }
  }
}
