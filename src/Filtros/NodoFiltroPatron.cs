/*
 * Node for text that contains % or _; Acepta calls the pattern overload.
 */
namespace Dalrazo.Filtros
{
  public class NodoFiltroPatron :
    NodoFiltro
  {
    public override void Acepta(IExpresor p_expresor)
    {
      p_expresor.Visita(this);
    }
  }
}
