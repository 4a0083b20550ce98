namespace Alritec.Framework.Plugin.Core.SKPService.BLL
{
    /// <summary>
    /// The tax-control device's terminal kinds, as the error report names them.
    /// </summary>
    public class SKP_BLL
    {
        public enum emMachine
        {
            emMachDSK,
            emMachKP
        }
    }
}
