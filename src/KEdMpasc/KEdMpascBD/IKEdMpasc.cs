/*
 * Declares the COM-visible contract, fixed by its GUID, that COM callers use alongside IAppServer.
 * It covers setting up the service connection, logging in, and passing untyped object payloads to
 * server operations. Int results and out parameters carry data and error text back.
 */
using System;
using Midas;

namespace KEdMpascBD
{
    [System.Runtime.InteropServices.ComVisible(true)]
    [System.Runtime.InteropServices.Guid("E8A92E2B-28D5-48F7-8248-AE71666C170F")]
    public interface IKEdMpasc
    {
        void Set_Appserver( string valueA, string valueB);
        int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError);
        int Generic(object pDataIN, out object pDataOUT);
        DateTime BuscarFechaServidor();
        void ActualizarSalidas(string pStCodProg);
        void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT);
        int GenerarRMT(object pDataIN);
        void AsignaEmpresa(object pDataIN);
        int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError);
    };
}
