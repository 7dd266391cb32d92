/*
 * Test entity: Id, a Nombre that defaults to empty, and Edad.
 */
namespace Dalrazo.Tests
{
	public class Cliente
	{
		public int Id { get; set; }
		public string Nombre { get; set; } = "";
		public int Edad { get; set; }
	}
}
