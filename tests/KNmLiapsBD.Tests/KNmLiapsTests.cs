using System;
using System.Runtime.InteropServices;
using Xunit;

namespace KNmLiapsBD.Tests
{
    public class KNmLiapsTests
    {
        /// <summary>
        /// The tests expect this text at the end of the COMException message when a call cannot
        /// reach a server that has stopped.
        /// </summary>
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
            // PuertoLibre hands back a port that has just been released with nothing listening on
            // it, so the login cannot reach any server. It still returns 0, and only the non-empty
            // text shows the failure.
            knm.Set_Appserver("localhost", Servidor.PuertoLibre());
            object datos;
            string texto;
            Assert.Equal(0, knm.ProgramLogin(new object[] { "usuario", "clave" }, out datos, out texto));
            Assert.False(String.IsNullOrEmpty(texto));
        }

        [Fact]
        public void ProgramLogin_DevuelveElUsuarioOElTextoDelServidor()
        {
            using (Servidor servidor = new Servidor())
            {
                int ret;
                object datos;
                string texto;
                Conectar(servidor, "clave", out ret, out datos, out texto);
                Assert.Equal(0, ret);
                Assert.Equal(new object[] { "usuario" }, datos);
                Conectar(servidor, "", out ret, out datos, out texto);
                Assert.Equal(1, ret);
                Assert.Equal("Usuario o clave no válidos", texto);
            }
        }

        [Fact]
        public void LlamadaSinLogin_LlegaComoCOMExceptionConElTextoDelFallo()
        {
            using (Servidor servidor = new Servidor())
            {
                KNmLiaps knm = new KNmLiaps();
                knm.Set_Appserver("localhost", servidor.Puerto);
                Assert.Equal("Sesión no iniciada", Assert.Throws<COMException>(() => knm.GenerarRMT(new object[] { 1 })).Message);
            }
        }

        [Fact]
        public void DatosDelProveedor_SeAplicanYSeLeen()
        {
            using (Servidor servidor = new Servidor())
            {
                KNmLiaps knm = Conectar(servidor);
                object owner = null;
                int errores, leidas;
                object[] filas = { new object[] { "1", "Ana" }, new object[] { "2", "Luis" } };
                Assert.Equal(DBNull.Value, knm.AS_ApplyUpdates("Empleados", filas, 0, out errores, ref owner));
                Assert.Equal(0, errores);

                object parametros = DBNull.Value;
                Assert.Equal(filas, knm.AS_GetRecords("Empleados", -1, out leidas, 0, null, ref parametros, ref owner));
                Assert.Equal(2, leidas);
                Assert.Equal("", parametros);
                Assert.Equal(new object[] { "" }, knm.AS_GetParams("Empleados", ref owner));

                // With "2" as the filter, only rows whose first element reads "2" pass, so only
                // Luis's row comes back and the count is 1.
                parametros = "2";
                Assert.Equal(new object[] { filas[1] }, knm.AS_GetRecords("Empleados", -1, out leidas, 0, "", ref parametros, ref owner));
                Assert.Equal(1, leidas);
                Assert.Equal(new object[] { "2" }, knm.AS_GetParams("Empleados", ref owner));
                // The names of all providers written so far, joined with commas; only one exists
                // here.
                Assert.Equal("Empleados", knm.AS_GetProviderNames());

                COMException error = Assert.Throws<COMException>(() => knm.AS_GetRecords("Cargos", -1, out leidas, 0, "", ref parametros, ref owner));
                Assert.Contains("Cargos", error.Message);
            }
        }

        [Fact]
        public void DataRequestRowRequestYExecute_DevuelvenLoEnviado()
        {
            using (Servidor servidor = new Servidor())
            {
                KNmLiaps knm = Conectar(servidor);
                object owner = null;
                Assert.Equal(new object[] { "" }, knm.AS_DataRequest("Empleados", DBNull.Value));
                Assert.Equal(new object[] { "1", "Ana" }, knm.AS_RowRequest("Empleados", new object[] { "1", "Ana" }, 0, ref owner));
                object parametros = null;
                knm.AS_Execute("Empleados", "delete from empleados", ref parametros, ref owner);
                Assert.Equal("delete from empleados", parametros);
            }
        }

        [Fact]
        public void LlamadasDelPrograma()
        {
            using (Servidor servidor = new Servidor())
            {
                KNmLiaps knm = Conectar(servidor);
                object datos;
                // The company is set first, because Generic's reply begins with the session's user
                // and company and then the input, and its count is the input's length, here 1.
                knm.AsignaEmpresa(new object[] { "01" });
                Assert.Equal(1, knm.Generic(new object[] { "a" }, out datos));
                Assert.Equal(new object[] { "usuario", "01", "a" }, datos);
                // DBNull.Value goes out as { "" }, so the reply ends with "" and the count is
                // still 1.
                Assert.Equal(1, knm.Generic(DBNull.Value, out datos));
                Assert.Equal(new object[] { "usuario", "01", "" }, datos);
                // The server runs on the same machine, so its local time has to fall within a
                // minute of the test's.
                Assert.InRange(knm.BuscarFechaServidor(), DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1));
                Assert.Equal("Programa no indicado", Assert.Throws<COMException>(() => knm.ActualizarSalidas("")).Message);
                // Each program name becomes the name, ".exe", a space and the parameters: "NOMINA"
                // gives "NOMINA.exe /u".
                knm.BuscarPathProgramaArreglo(new object[] { "NOMINA" }, "/u", "A", "usuario", out datos);
                Assert.Equal(new object[] { "NOMINA.exe /u" }, datos);
                Assert.Equal(2, knm.GenerarRMT(new object[] { 1, 2 }));
            }
        }

        [Fact]
        public void EjecutarSQLProcesarYProgreso()
        {
            using (Servidor servidor = new Servidor())
            {
                KNmLiaps knm = Conectar(servidor);
                object datos;
                string texto;
                // A statement that is not empty is echoed back in full with 0; an empty one gives
                // 1 and an error text.
                Assert.Equal(0, knm.EjecutarSQL(new object[] { "select * from empleados where id = :id", 1 }, out datos, out texto));
                Assert.Equal(new object[] { "select * from empleados where id = :id", 1 }, datos);
                Assert.Equal(1, knm.EjecutarSQL(new object[] { "" }, out datos, out texto));
                Assert.NotEmpty(texto);

                Assert.Equal(0, knm.Procesar(new object[] { "Nomina" }, out datos, out texto));
                object id = ((object[])datos)[0];
                // Each Progreso call adds 25 and stops at 100, so four calls take the process
                // through 25, 50, 75 and 100.
                for (int i = 0; i < 4; i++)
                    Assert.Equal(0, knm.Progreso(new object[] { id }, out datos, out texto));
                Assert.Equal(new object[] { id, 100 }, datos);
                // An id that Procesar never handed out gives 1 and "Proceso no existe".
                Assert.Equal(1, knm.Progreso(new object[] { 999 }, out datos, out texto));
                Assert.Equal("Proceso no existe", texto);
            }
        }

        [Fact]
        public void Reconexion_RepiteElLogin()
        {
            using (Servidor servidor = new Servidor())
            {
                KNmLiaps knm = Conectar(servidor);
                int ret;
                object datos;
                string texto;
                // A second client whose login the server rejected.
                KNmLiaps rechazado = Conectar(servidor, "", out ret, out datos, out texto);
                // The restart keeps the same port but starts a new process, so every session, row
                // and process on the server is gone.
                servidor.Detener();
                servidor.Iniciar();

                // The old session no longer exists on the new server, yet the call is expected to
                // succeed, so the client has to repeat its login with the stored user and
                // password. The empty provider list confirms that this is a fresh server.
                Assert.Equal(0, knm.EjecutarSQL(new object[] { "select 1" }, out datos, out texto));
                Assert.Equal("", knm.AS_GetProviderNames());
                // Repeating the rejected login fails again, and on this call the login text
                // arrives as a COMException.
                Assert.Equal("Usuario o clave no válidos", Assert.Throws<COMException>(() => rechazado.EjecutarSQL(new object[] { "select 1" }, out datos, out texto)).Message);
            }
        }

        [Fact]
        public void ConexionCaida_SinReconexion()
        {
            using (Servidor servidor = new Servidor())
            {
                KNmLiaps knm = Conectar(servidor);
                // The server is stopped and not started again.
                servidor.Detener();
                object datos, owner = null, parametros = null;
                string texto;
                // Login and Procesar report the broken connection through a 0 return and a
                // non-empty text, not through an exception.
                Assert.Equal(0, knm.ProgramLogin(new object[] { "usuario", "clave" }, out datos, out texto));
                Assert.NotEmpty(texto);
                Assert.Equal(0, knm.Procesar(new object[] { "Nomina" }, out datos, out texto));
                Assert.NotEmpty(texto);
                // Generic and BuscarFechaServidor raise a COMException instead; AS_Execute raises
                // one too, but its text is not checked.
                Assert.EndsWith(Inactividad, Assert.Throws<COMException>(() => knm.Generic(new object[] { "a" }, out datos)).Message);
                Assert.EndsWith(Inactividad, Assert.Throws<COMException>(() => knm.BuscarFechaServidor()).Message);
                Assert.Throws<COMException>(() => knm.AS_Execute("Empleados", "", ref parametros, ref owner));
            }
        }

        [Fact]
        public void Dispose_CierraElCanal()
        {
            using (Servidor servidor = new Servidor())
            {
                KNmLiaps knm = Conectar(servidor);
                // After Dispose the channel is closed, so any later call is expected to fail with
                // a COMException even though the server is still running.
                knm.Dispose();
                Assert.Throws<COMException>(() => knm.GenerarRMT(new object[] { 1 }));
            }
        }
    }
}
