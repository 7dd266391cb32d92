namespace Dalrazo.Tests
{
	using Microsoft.EntityFrameworkCore;
	using Microsoft.EntityFrameworkCore.Metadata.Builders;
	using Dalrazo.Bd.Modelos;
	using Dalrazo.EF.Servicios;

	/// <summary>
	/// Da a la tabla de clientes el nombre de su controlador.
	/// </summary>
	public class ConfiguradorClientes : ConfiguradorDeContextoBd<ContextoPrueba, Cliente>
	{
		public ConfiguradorClientes(ControladorBD p_controlador)
		{
			this.Controlador = p_controlador;
		}

		public override ControladorBD Controlador { get; }

		public override void Configure(EntityTypeBuilder<Cliente> p_builder)
		{
			// The suffix shows which controller's configurator shaped the model, e.g.
			// ClientesSqlite.
			p_builder.ToTable("Clientes" + this.Controlador);
		}
	}
}
