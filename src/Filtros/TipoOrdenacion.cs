/*
 * Direction of one sort criterion: ascending or descending.
 */
namespace Dalrazo.Filtros
{
  public enum TipoOrdenacion
  {
    Ascendente,
    Descendente
  }
}
