/*
 * Visitor contract: set Propiedad and SensibleMayusculas, pass the expresor to a node's Acepta,
 * then read the Expr it built.
 */
using System.Linq.Expressions;

namespace Dalrazo.Filtros
{
  public interface IExpresor
  {
    MemberExpression Propiedad
    {
      get;
      set;
    }

    bool SensibleMayusculas
    {
      get;
      set;
    }

    Expression Expr
    {
      get;
    }

    void Visita(NodoFiltroPatron p_nodo);

    void Visita(NodoFiltroLiteral p_nodo);
  }
}
