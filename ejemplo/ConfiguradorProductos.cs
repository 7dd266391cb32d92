/*
 * Maps Producto for one database controller: table Productos, an Id the database never generates
 * so callers must set it, and a Nombre of at most 100 characters, as in the migration.
 */
namespace Ejemplo
{
	using Microsoft.EntityFrameworkCore;
	using Microsoft.EntityFrameworkCore.Metadata.Builders;
	using Dalrazo.Bd.Modelos;
	using Dalrazo.EF.Servicios;

	public class ConfiguradorProductos : ConfiguradorDeContextoBd<ContextoEjemplo, Producto>
	{
		public ConfiguradorProductos(ControladorBD p_controlador)
		{
			this.Controlador = p_controlador;
		}

		public override ControladorBD Controlador { get; }

		public override void Configure(EntityTypeBuilder<Producto> p_builder)
		{
			p_builder.ToTable("Productos");
			p_builder.Property(p_producto => p_producto.Id).ValueGeneratedNever();
			p_builder.Property(p_producto => p_producto.Nombre).HasMaxLength(100);
		}
	}
}
