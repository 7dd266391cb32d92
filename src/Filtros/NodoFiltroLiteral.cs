/*
 * Node for text without % or _; Acepta calls the literal overload.
 */
namespace Dalrazo.Filtros
{
  public class NodoFiltroLiteral :
    NodoFiltro
  {
    public override void Acepta(IExpresor p_expresor)
    {
      p_expresor.Visita(this);
    }
  }
}
