/*
 * Runs KEdMpasc as a client against one BackEnd that xUnit creates for the whole class, so rows
 * written by one test stay visible to the others. Each test that writes rows therefore uses its
 * own provider name. Conectar logs in as "ana", and the back end echoes that name in Generic,
 * EjecutarSQL and ActualizarSalidas. The reconnect test starts its own BackEnd, so killing it
 * leaves the shared one running.
 */
using System;
using System.Runtime.InteropServices;
using Xunit;

namespace KEdMpascBD.Tests
{
    //cada prueba usa KEdMpasc como el cliente Delphi: Set_Appserver, ProgramLogin y la llamada
    public class KEdMpascTests : IClassFixture<BackEnd>
    {
        readonly BackEnd backEnd;

        public KEdMpascTests(BackEnd backEnd)
        {
            this.backEnd = backEnd;
        }

        static KEdMpasc Conectar(string puerto)
        {
            KEdMpasc appServer = new KEdMpasc();
            appServer.Set_Appserver("localhost", puerto);
            object datos;
            string error;
            // The assertion sits inside the helper, so a rejected login fails whichever test
            // called it.
            Assert.Equal(0, appServer.ProgramLogin(new object[] { "ana", "clave" }, out datos, out error));
            return appServer;
        }

        [Fact]
        public void ProgramLogin_acepta_rechaza_y_sin_back_end_devuelve_el_error()
        {
            KEdMpasc appServer = new KEdMpasc();
            appServer.Set_Appserver("localhost", backEnd.Puerto);
            object datos;
            string error;
            // An empty password is rejected by the back end with code 1 and a message.
            Assert.Equal(1, appServer.ProgramLogin(new object[] { "ana", "" }, out datos, out error));
            Assert.NotEmpty(error);
            Assert.Equal(0, appServer.ProgramLogin(new object[] { "ana", "clave" }, out datos, out error));
            Assert.Equal("ana", ((object[])datos)[0]);

            KEdMpasc sinBackEnd = new KEdMpasc();
            sinBackEnd.Set_Appserver("localhost", BackEnd.PuertoLibre());
            // With nothing listening on the port, the code is still 0. Only the non-empty error
            // text shows that the connection failed.
            Assert.Equal(0, sinBackEnd.ProgramLogin(new object[] { "ana", "clave" }, out datos, out error));
            Assert.NotEmpty(error);
        }

        [Fact]
        public void AS_ApplyUpdates_y_AS_GetRecords_graban_y_leen_filas()
        {
            KEdMpasc appServer = Conectar(backEnd.Puerto);
            object ownerData = null;
            int errores;
            object[] filas = { new object[] { 1, "Ana" }, new object[] { 2, "Luis" } };
            // The back end answers null here, and KEdMpasc must hand that back as DBNull.Value for
            // this to pass.
            Assert.Equal(DBNull.Value, appServer.AS_ApplyUpdates("NOMINA", filas, 0, out errores, ref ownerData));
            int registros;
            object parametros = DBNull.Value;
            // With Count -1 the back end takes every row. xUnit compares the arrays item by item,
            // so both rows come back in order, and registros is 2.
            Assert.Equal(filas, appServer.AS_GetRecords("NOMINA", -1, out registros, 0, null, ref parametros, ref ownerData));
            Assert.Equal(2, registros);
        }

        [Fact]
        public void Proveedor_nombres_parametros_fila_y_ejecucion()
        {
            KEdMpasc appServer = Conectar(backEnd.Puerto);
            object ownerData = null;
            int errores;
            appServer.AS_ApplyUpdates("CARGOS", new object[] { new object[] { "C1", "Jefe" }, new object[] { "C2", "Auxiliar" } }, 0, out errores, ref ownerData);
            Assert.Contains("CARGOS", ((string)appServer.AS_GetProviderNames()).Split(','));
            // The parameters are the provider name and its row count. The count is 2 only because
            // no other test writes to CARGOS.
            Assert.Equal(new object[] { "CARGOS", 2 }, appServer.AS_GetParams("CARGOS", ref ownerData));
            // The row is found by comparing its first column with "C2", which gives the second
            // row.
            Assert.Equal(new object[] { "C2", "Auxiliar" }, appServer.AS_RowRequest("CARGOS", "C2", 0, ref ownerData));
            object parametros = new object[] { 1, 2 };
            appServer.AS_Execute("CARGOS", "DELETE FROM CARGOS", ref parametros, ref ownerData);
            // The back end puts the command text into OwnerData, so this checks that the ref
            // argument makes the round trip.
            Assert.Equal("DELETE FROM CARGOS", ownerData);
        }

        [Fact]
        public void AS_GetRecords_de_un_proveedor_desconocido_es_COMException()
        {
            KEdMpasc appServer = Conectar(backEnd.Puerto);
            object ownerData = null;
            object parametros = DBNull.Value;
            int registros;
            // The fault the back end raises for an unknown provider reaches the caller as a
            // COMException that still carries the fault message.
            COMException error = Assert.Throws<COMException>(() => appServer.AS_GetRecords("NO_EXISTE", -1, out registros, 0, null, ref parametros, ref ownerData));
            Assert.Contains("Proveedor no encontrado", error.Message);
        }

        [Fact]
        public void AS_DataRequest_y_Generic_envian_DBNull_como_cadena_vacia()
        {
            KEdMpasc appServer = Conectar(backEnd.Puerto);
            Assert.Equal(new object[] { "x", 1 }, appServer.AS_DataRequest("NOMINA", new object[] { "x", 1 }));
            // A DBNull argument reaches the back end as an array holding one empty string, which
            // it echoes back.
            Assert.Equal(new object[] { "" }, appServer.AS_DataRequest("NOMINA", DBNull.Value));
            object datos;
            Assert.Equal(1, appServer.Generic(DBNull.Value, out datos));
            // The one item is the empty string that replaces DBNull. It follows "ana" and an empty
            // company, because this session never called AsignaEmpresa.
            Assert.Equal(new object[] { "ana", "", "" }, datos);
        }

        [Fact]
        public void Generic_lleva_la_empresa_asignada()
        {
            KEdMpasc appServer = Conectar(backEnd.Puerto);
            // The company is kept per session on the back end, so it shows up only in this
            // client's later Generic calls.
            appServer.AsignaEmpresa(new object[] { "EMP01" });
            object datos;
            // Generic returns the number of items sent (2) and puts the user and the company in
            // front of them.
            Assert.Equal(2, appServer.Generic(new object[] { "a", "b" }, out datos));
            Assert.Equal(new object[] { "ana", "EMP01", "a", "b" }, datos);
        }

        [Fact]
        public void Programas_fecha_salidas_rutas_y_RMT()
        {
            KEdMpasc appServer = Conectar(backEnd.Puerto);
            // Both processes read the same machine clock, so a window of plus or minus one minute
            // is enough.
            Assert.InRange(appServer.BuscarFechaServidor(), DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1));
            appServer.ActualizarSalidas("NOM001");
            // ActualizarSalidas returns nothing, so the test waits for the back end's console
            // line. That line includes the session user.
            Assert.True(backEnd.Esperar("ActualizarSalidas ana NOM001"));
            object rutas;
            appServer.BuscarPathProgramaArreglo(new object[] { "NOM001", "NOM002" }, "", "A", "ana", out rutas);
            Assert.Equal(new object[] { "NOM001.exe", "NOM002.exe" }, rutas);
            // The back end answers with the number of items, here 3.
            Assert.Equal(3, appServer.GenerarRMT(new object[] { "a", "b", "c" }));
        }

        [Fact]
        public void EjecutarSQL_responde_y_rechaza_la_sentencia_vacia()
        {
            KEdMpasc appServer = Conectar(backEnd.Puerto);
            object datos;
            string error;
            Assert.Equal(0, appServer.EjecutarSQL(new object[] { "SELECT 1" }, out datos, out error));
            Assert.Equal(new object[] { "ana", "SELECT 1" }, datos);
            // An empty statement gives code 1 and an error text.
            Assert.Equal(1, appServer.EjecutarSQL(new object[] { "" }, out datos, out error));
            Assert.NotEmpty(error);
        }

        [Fact]
        public void EjecutarSQL_ingresa_de_nuevo_cuando_el_back_end_vuelve()
        {
            using (BackEnd propio = new BackEnd())
            {
                KEdMpasc appServer = Conectar(propio.Puerto);
                propio.Terminar();
                object datos;
                string error;
                //sin back end el nuevo ingreso falla y no se repite la llamada
                Assert.Throws<COMException>(() => appServer.EjecutarSQL(new object[] { "SELECT 1" }, out datos, out error));
                // The process restarts on the same port with no session state.
                propio.Arrancar();
                Assert.Equal(0, appServer.EjecutarSQL(new object[] { "SELECT 1" }, out datos, out error));
                // "ana" comes back from a fresh back end, which shows that KEdMpasc logged in
                // again with the credentials it kept.
                Assert.Equal(new object[] { "ana", "SELECT 1" }, datos);
            }
        }

        [Fact]
        public void Dispose_cierra_el_canal()
        {
            KEdMpasc appServer = Conectar(backEnd.Puerto);
            appServer.Dispose();
            // After Dispose, any call fails as a COMException.
            Assert.Throws<COMException>(() => appServer.BuscarFechaServidor());
        }
    }
}
