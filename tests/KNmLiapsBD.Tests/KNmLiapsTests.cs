using System;
using System.Runtime.InteropServices;
using Xunit;

namespace KNmLiapsBD.Tests
{
    public class KNmLiapsTests
    {
        private const string Inactividad = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";

        private static KNmLiaps Conectar(Servidor servidor, string clave, out int ret, out object datos, out string texto)
        {
            KNmLiaps knm = new KNmLiaps();
            knm.Set_Appserver("localhost", servidor.Puerto);
            ret = knm.ProgramLogin(new object[] { "usuario", clave }, out datos, out texto);
            return knm;
        }

        private static KNmLiaps Conectar(Servidor servidor)
        {
            int ret;
            object datos;
            string texto;
            return Conectar(servidor, "clave", out ret, out datos, out texto);
        }

        [Fact]
        public void ProgramLogin_SinServidor_DevuelveCeroConElError()
        {
            KNmLiaps knm = new KNmLiaps();
            knm.Set_Appserver("localhost", Servidor.PuertoLibre());
            object datos;
            string texto;
            Assert.Equal(0, knm.ProgramLogin(new object[] { "usuario", "clave" }, out datos, out texto));
            Assert.False(String.IsNullOrEmpty(texto));
        }
    }
}
