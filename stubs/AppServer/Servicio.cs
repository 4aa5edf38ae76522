// Stand-in for the application server: answers each call of IKNmLiapsWCF from what it sends, with
// the session's user and company, and the rows and processes kept while the process lives.
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using KNmLiapsBD.ServiceReference;

namespace AppServer
{
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession)]
    class Servicio : IKNmLiapsWCF
    {
        /// <summary>
        /// Shared by all sessions, and the lock of everything shared.
        /// </summary>
        private static readonly Dictionary<string, List<object>> filas = new Dictionary<string, List<object>>();
        private static readonly Dictionary<string, object[]> parametros = new Dictionary<string, object[]>();
        private static readonly Dictionary<int, int> procesos = new Dictionary<int, int>();

        private string usuario;
        private object empresa;

        private void Sesion()
        {
            if (usuario == null)
                throw new FaultException("Sesión no iniciada");
        }

        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            Sesion();
            lock (filas)
            {
                if (!filas.ContainsKey(ProviderName))
                    filas[ProviderName] = new List<object>();
                filas[ProviderName].AddRange((object[])Delta);
            }
            ErrorCount = 0;
            return null;
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData)
        {
            Sesion();
            string filtro = Convert.ToString(Params.FirstOrDefault());
            lock (filas)
            {
                if (!filas.ContainsKey(ProviderName))
                    throw new FaultException("Proveedor desconocido: " + ProviderName);
                object[] resultado = filas[ProviderName]
                    .Where(fila => filtro == "" || Convert.ToString(((object[])fila)[0]) == filtro)
                    .Take(Count >= 0 ? Count : Int32.MaxValue).ToArray();
                parametros[ProviderName] = Params;
                RecsOut = resultado.Length;
                return resultado;
            }
        }

        public object AS_DataRequest(string ProviderName, object[] Data)
        {
            Sesion();
            return Data;
        }

        public object AS_GetProviderNames()
        {
            Sesion();
            lock (filas)
                return String.Join(",", filas.Keys);
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            Sesion();
            object[] valores;
            lock (filas)
                parametros.TryGetValue(ProviderName, out valores);
            return valores;
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            Sesion();
            return Row;
        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            Sesion();
            Params = CommandText;
        }

        public int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            pDataOUT = null;
            pStError = "Usuario o clave no válidos";
            if (pDataIN.Length < 2 || String.IsNullOrEmpty(Convert.ToString(pDataIN[0])) || String.IsNullOrEmpty(Convert.ToString(pDataIN[1])))
                return 1;
            usuario = pDataIN[0].ToString();
            pDataOUT = new object[] { usuario };
            pStError = "";
            return 0;
        }

        public int Generic(object[] pDataIN, out object[] pDataOUT)
        {
            Sesion();
            pDataOUT = new object[] { usuario, empresa }.Concat(pDataIN).ToArray();
            return pDataIN.Length;
        }

        public DateTime BuscarFechaServidor()
        {
            return DateTime.Now;
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            Sesion();
            if (String.IsNullOrEmpty(pStCodProg))
                throw new FaultException("Programa no indicado");
        }

        public void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT)
        {
            Sesion();
            pDataOUT = pArrPrograma.Select(programa => (object)(programa + ".exe " + pStParams)).ToArray();
        }

        public int GenerarRMT(object[] pDataIN)
        {
            Sesion();
            return pDataIN.Length;
        }

        public void AsignaEmpresa(object[] pDataIN)
        {
            Sesion();
            empresa = pDataIN[0];
        }

        public int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            Sesion();
            pDataOUT = null;
            pStError = "Sentencia SQL no indicada";
            if (String.IsNullOrEmpty(Convert.ToString(pDataIN[0])))
                return 1;
            pDataOUT = pDataIN;
            pStError = "";
            return 0;
        }

        public int Procesar(object[] pDataIn, out object[] pDataOut, out string pStError)
        {
            Sesion();
            pDataOut = null;
            pStError = "Proceso no indicado";
            if (String.IsNullOrEmpty(Convert.ToString(pDataIn[0])))
                return 1;
            lock (filas)
            {
                int id = procesos.Count + 1;
                procesos[id] = 0;
                pDataOut = new object[] { id };
            }
            pStError = "";
            return 0;
        }

        public int Progreso(object[] pDataIn, out object[] pDataOut, out string pStrError)
        {
            Sesion();
            pDataOut = null;
            pStrError = "Proceso no existe";
            int id = Convert.ToInt32(pDataIn[0]);
            lock (filas)
            {
                if (!procesos.ContainsKey(id))
                    return 1;
                procesos[id] = Math.Min(procesos[id] + 25, 100);
                pDataOut = new object[] { id, procesos[id] };
            }
            pStrError = "";
            return 0;
        }
    }
}
