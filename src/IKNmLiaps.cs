/*
 * Declares the COM-visible contract, under a fixed GUID, that the KNmLiaps class implements.
 * Through it a COM client sets the service connection values, logs in, and then calls the remote
 * operations for the server date, program paths and outputs, company selection, SQL execution,
 * processing and progress.
 */
using System;
using System.Runtime.InteropServices;

namespace KNmLiapsBD
{
    [ComVisible(true), Guid("FADE0E16-675F-471B-A3C6-2BEADF66C5BE")]
    public interface IKNmLiaps
    {
        void Set_Appserver(String valueA, String valueB);
        Int32 ProgramLogin(Object p_data_in, out Object p_data_out, out string p_txtError);
        Int32 Generic(Object pDataIN, out Object pDataOUT);
        DateTime BuscarFechaServidor();
        void ActualizarSalidas(string pStCodProg);
        void BuscarPathProgramaArreglo(Object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out Object pDataOUT);
        int GenerarRMT(Object pDataIN);
        void AsignaEmpresa(Object pDataIN);
        int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError);
        int Procesar(object pDataIn, out object pDataOut, out string pStError);
        int Progreso(object pDataIn, out object pDataOut, out string pStrError);
    }
}
