using System;
using talnoza.genCFDI33;
using Xunit;

namespace tests
{
    /// <summary>
    /// Conexión a la base de datos, consultas sueltas y correcciones (issue 2).
    /// </summary>
    [Collection("bd")]
    public class ConexionTests
    {
        public ConexionTests() { Entorno.Recargar(); }

        [Fact]
        public void ConectarDataBasePorNombre()
        {
            GenCFDI gen = Entorno.Nuevo();
            gen.ConectarDataBase();
            Assert.False(gen.IsError, gen.GetMsgLastError());

            gen.CnnQName = "desconocida";
            gen.ConectarDataBase();
            Assert.True(gen.IsError);
            Assert.Equal("El nombre cualificado de conexión no existe", gen.GetMsgLastError());
        }
    }
}
