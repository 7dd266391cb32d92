/*
 * Immutable sort key: a property name and its ascending or descending direction.
 */
namespace Dalrazo.Filtros
{
  public class CriterioOrdenacion
  {
    public CriterioOrdenacion
      (
      string p_nombre,
      TipoOrdenacion p_tipo
      )
    {
      Nombre = p_nombre;
      Tipo = p_tipo;
    }

    public string Nombre
    {
      get;
    }

    public TipoOrdenacion Tipo
    {
      get;
    }
  }
}
