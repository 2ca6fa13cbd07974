/*
 * Declares the COM-visible contract, under a fixed GUID, that KNmSopss implements for COM clients:
 * endpoint setup and login, a generic call, a server date lookup and the service-specific
 * operations. Arrays travel as plain object values and are cast to object[] by the implementation.
 */
using System;
using System.Runtime.InteropServices;

namespace KNmSopssBD
{
    [ComVisible(true)]
    [Guid("4B1100FA-781D-4B4B-824E-256C676B7BC1")]
    public interface IKNmSopss
    {
        #region "Interface"
        /// <summary>
        /// Must be called before the other members, because it builds the channel they all use.
        /// </summary>
        void Set_Appserver(string address, string service);
        int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError);

        int Generic(object pDataIN, out object pDataOUT);

        DateTime BuscarFechaServidor();
        #endregion

        #region "SP_KNmSopss"
        void ActualizarSalidas(string pStCodProg);
        void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT);
        int GenerarRMT(object pDataIN);
        void AsignaEmpresa(object pDataIN);
        int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError);
        int Procesar(object pDataIn, out object pDataOut, out string pStError);
        int Progreso(object pDataIn, out object pDataOut, out string pStError);
        #endregion
    }
}
