/*
 * Base filter node that holds the raw text; Acepta picks the matching Visita overload.
 */
namespace Dalrazo.Filtros
{
  public abstract class NodoFiltro
  {
    public string Texto
    {
      get;
      set;
    } = string.Empty;

    public abstract void Acepta(IExpresor p_expresor);
  }
}
