/*
 * Builds filter expressions for in-memory queries. A pattern node becomes an anchored
 * Regex.IsMatch call. A literal node becomes string.Equals for strings, or == against the text
 * converted to the property type. Callers set Propiedad and SensibleMayusculas, visit one node,
 * then read Expr.
 */
using System;
using System.Globalization;
using System.Linq.Expressions;
using System.Reflection;
using System.Text.RegularExpressions;

namespace Dalrazo.Filtros
{
  /// <summary>
  /// Expresor por defecto, para objetos en memoria.
  /// </summary>
  public class Expresor :
    IExpresor
  {
    /// <summary>
    /// Static methods called inside the built expressions, looked up once and shared by every
    /// instance.
    /// </summary>
    private static readonly MethodInfo EqualsMethodInfo =
      typeof(string)
      .GetMethod
        (
        "Equals",
        new Type[]
          {
          typeof(string),
          typeof(string),
          typeof(StringComparison)
          }
        )!;

    private static readonly MethodInfo IsMatchMethodInfo =
      typeof(Regex)
      .GetMethod
        (
        "IsMatch",
        new Type[]
          {
          typeof(string),
          typeof(string),
          typeof(RegexOptions)
          }
        )!;

    private static readonly MethodInfo ToStringMethodInfo =
      typeof(object)
      .GetMethod("ToString", Type.EmptyTypes)!;

    public MemberExpression Propiedad
    {
      get;
      set;
    } = null!;

    public bool SensibleMayusculas
    {
      get;
      set;
    }

    public Expression Expr
    {
      get;
      protected set;
    } = null!;

    /// <summary>
    /// Example: for an int? property the underlying int is used, so "30" becomes 30; text that
    /// cannot be converted makes Convert.ChangeType throw.
    /// </summary>
    protected object Convertidor(string p_texto)
    {
      return
        Convert
          .ChangeType
            (
            p_texto,
            Nullable.GetUnderlyingType(Propiedad.Type) ?? Propiedad.Type,
            CultureInfo.InvariantCulture
            );
    }

    /// <summary>
    /// Example: "_U%" passes through Regex.Escape unchanged and becomes ^.U.*$, which matches Luis
    /// only when case is ignored; the anchors require the whole value to match.
    /// </summary>
    public virtual void Visita(NodoFiltroPatron p_nodo)
    {
      // El patrón se lee como un LIKE de SQL: % es cualquier secuencia y _ un carácter.
      var patron =
        "^" + Regex.Escape(p_nodo.Texto).Replace("%", ".*").Replace("_", ".") + "$";

      // Singleline lets . cross newlines, so % also spans multi-line values.
      var opciones =
        RegexOptions.Singleline | RegexOptions.CultureInvariant
        | (SensibleMayusculas ? RegexOptions.None : RegexOptions.IgnoreCase);

      // Non-string properties are matched on their ToString text, so an Edad of 35 matches "_5".
      var expProp =
        Propiedad.Type == typeof(string)
          ? (Expression) Propiedad
          : Expression.Call(Propiedad, ToStringMethodInfo);

      Expr =
        Expression
          .Call
            (
            IsMatchMethodInfo,
            expProp,
            Expression.Constant(patron),
            Expression.Constant(opciones)
            );
    }

    /// <summary>
    /// Example: "ana" finds both Ana and ANA under OrdinalIgnoreCase, but only an exact match under
    /// Ordinal.
    /// </summary>
    public virtual void Visita(NodoFiltroLiteral p_nodo)
    {
      if(Propiedad.Type == typeof(string))
      {
        Expr =
          Expression
            .Call
              (
              EqualsMethodInfo,
              Propiedad,
              Expression.Constant(p_nodo.Texto),
              Expression.Constant(SensibleMayusculas ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase)
              );
        return;
      }

      // The converted constant is cast back to the property type, so nullable properties compare
      // with matching operand types.
      Expr =
        Expression
          .Equal
            (
            Propiedad,
            Expression
              .Convert
                (
                Expression.Constant(Convertidor(p_nodo.Texto)),
                Propiedad.Type
                )
            );
    }
  }
}
