/*
 * Hand-written migration: Up creates Productos with a non-null int key PK_Productos, a required
 * Nombre of up to 100 characters and a required Unidades count; Down drops the whole table.
 */
namespace Ejemplo
{
	using Microsoft.EntityFrameworkCore.Infrastructure;
	using Microsoft.EntityFrameworkCore.Migrations;

	/// <summary>
	/// Migración escrita a mano: crea la tabla de productos.
	/// </summary>
	[DbContext(typeof(ContextoEjemplo))]
	[Migration("20261211000000_Inicial")]
	public class Inicial : Migration
	{
		protected override void Up(MigrationBuilder p_migracion)
		{
			p_migracion.CreateTable(
				name: "Productos",
				columns: p_tabla => new
				{
					Id = p_tabla.Column<int>(nullable: false),
					Nombre = p_tabla.Column<string>(maxLength: 100, nullable: false),
					Unidades = p_tabla.Column<int>(nullable: false)
				},
				constraints: p_tabla => p_tabla.PrimaryKey("PK_Productos", p_producto => p_producto.Id));
		}

		protected override void Down(MigrationBuilder p_migracion)
		{
			p_migracion.DropTable("Productos");
		}
	}
}
