/*
 * Product entity with a numeric Id, a Nombre that defaults to empty, and a unit count.
 */
namespace Ejemplo
{
	public class Producto
	{
		public int Id { get; set; }
		public string Nombre { get; set; } = "";
		public int Unidades { get; set; }
	}
}
