using System;
using System.Linq;
using talnoza.API.DB;
using System.Windows.Forms;

namespace talnoza.genCFDI33
{
    /// <summary>
    /// Clase provicional con rutinas de correccion para arreglar Base de Datos
    /// </summary>
    class Correcciones
    {
        public Correcciones()
        {
        }

        /// <summary>
        /// Resetea saldo de dcxc y elimina registros de AplCxc
        /// </summary>
        /// <param name="sys_pk">sys_pk de la venta.</param>
        public string ResetAbonos(int sys_pk, string qname)
        {
            try
            {
                Database DB = new Database(qname);
                // The delete of AplCxC rows and the balance update share one transaction, so they
                // commit together or roll back together.
                DB.BeginTrans();
                try
                {
                    Record oRec = new Record("sys_pk", sys_pk);
                    // Finds the receivable (dcxc) row that belongs to the sale through its Iventa
                    // column.
                    int sys_pk_dCxC = (int)DB.GetScalar("Select sys_pk from dcxc where Iventa = @sys_pk;", oRec);
                    restaurarSaldo_dCxC(DB, sys_pk_dCxC);
                    DB.Commit();
                }
                catch (Exception)
                {
                    DB.RollBack();
                    throw;
                }
                finally { DB.Close(); }
                return "Exito";
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
                return ex.Message;
            }
        }

        /// <summary>
        /// Restores the open balance of a dcxc row by adding back everything that was applied to
        /// it.
        /// </summary>
        private void restaurarSaldo_dCxC(Database DB, int sys_pk)
        {
            Record oRec = new Record("sys_pk", sys_pk);
            // This call also deletes the applied rows, so it must run inside the same transaction
            // as the update below.
            decimal aplicado = getImporteAplicados(DB, sys_pk);
            decimal xaplicar = (decimal)DB.GetScalar("Select XAplicar from dcxc where Sys_Pk= @sys_pk;", oRec);
            // For example, if XAplicar is 300 and the applied payments sum to 700, the new
            // XAplicar is 1000.
            decimal total = xaplicar + aplicado;
            oRec.Add("NuevoXAplicar", total);
            DB.Execute("Update dcxc set XAplicar = @NuevoXAplicar where Sys_PK = @sys_pk;", oRec);
        }

        /// <summary>
        /// Sumariza el total de abonos AplicadosA y elimina registros
        /// </summary>
        /// <param name="DB">Conexión.</param>
        /// <param name="sys_pk">sys_pk de dCxC</param>
        private decimal getImporteAplicados(Database DB, int sys_pk)
        {
            Record oRec = new Record("sys_pk", sys_pk);
            // Sums the payment amounts before the rows are deleted on the next line.
            decimal total = (decimal)DB.GetScalar("Select Sum(Importe) as Importe from AplCxC where AplicadoA = @sys_pk;", oRec);
            DB.Execute("Delete from AplCxC where AplicadoA = @sys_pk;", oRec);
            return total;
        }
    }
}
