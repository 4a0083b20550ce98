/*
 * A COM-visible Form that drives assemblies already loaded in the current AppDomain through
 * reflection, finding each one by a substring of its full name. TaxCancel passes caller parameters
 * to a static service-dispatch method and flattens the returned array into a string.
 * StartAutoImport resolves the invoice type and checks that it can be issued. It then builds an
 * invoice form, copies that form's invoice properties into a new auto-import object and fires that
 * object's non-public start handler. It keeps the auto-import type and object in two fields, so
 * ExitAutoImport works only after a successful StartAutoImport. None of the methods throw: every
 * exception comes back to the COM caller as its ToString text.
 */
using System;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using System.Reflection;

namespace TaxCancelCom
{
    [ProgIdAttribute("TaxCancelCom")]
    [GuidAttribute("9C033906-E9A5-44AC-B8BC-5CD7403DA358")]
    [ComVisible(true)]
    public class TaxCancelCom : Form, IMyClass
    {
        /// <summary>
        /// The caller's array must hold at least four items, and paras[2] must parse as an int. If
        /// either fails, the exception is caught and its text is returned.
        /// </summary>
        public string TaxCancel(string[] paras)
        {
            try
            {
                // GetAssemblies only lists assemblies already loaded into this domain and nothing
                // is loaded here, so the host process must have loaded the core assembly before
                // this call.
                Assembly[] asm = AppDomain.CurrentDomain.GetAssemblies();

                Assembly Core = null;

                foreach (Assembly ass in asm)
                {
                    string name = ass.FullName;

                    // This is a plain substring match on the full name, and the first matching
                    // assembly wins because of the break.
                    if (name.Contains("Alritec.Framework.Plugin.Core"))
                    {
                        Core = ass;
                        break;
                    }
                }

                if (Core != null)
                {
                    // If the type name is not found, GetType returns null and CreateInstance
                    // throws; the catch below turns that into returned text.
                    Type ServiceFactory = Core.GetType("Alritec.Framework.Plugin.Core.Service.ServiceFactory");
                    object o = Activator.CreateInstance(ServiceFactory);
                    MethodInfo Invoke = ServiceFactory.GetMethod("InvokePubService");
                    // The order is fixed and the third value is converted with int.Parse; for
                    // example {"a","b","x","d"} throws FormatException, which is returned as text.
                    object[] Invoke_Params = new object[] {
                    paras[0],paras[1],int.Parse(paras[2]),paras[3]
                };
                    string Service_InterfaceName = "Alritec.Fwkp.Fpkj.FPYiKaiZuoFeiWenBenJieKouShareMethods";
                    // MethodInfo.Invoke spreads this array over the parameters, so the service
                    // receives exactly two arguments: the interface name and the inner four-item
                    // array as one object.
                    object[] Service_Params = new object[2];
                    Service_Params[0] = Service_InterfaceName;
                    Service_Params[1] = Invoke_Params;

                    object o1 = Invoke.Invoke(null, Service_Params);
                    // If the result is not an object[], o2 is null and o2[0] throws; the exception
                    // text is returned. For example {"false","reason"} becomes "false-reason", and
                    // {"true",...} becomes "true".
                    object[] o2 = o1 as object[];
                    if (o2[0].ToString() == "false")
                    {
                        return o2[0].ToString() + "-" + o2[1].ToString();
                    }
                    else
                    {
                        return o2[0].ToString();
                    }
                }
                else
                {
                    return "加载dll异常";
                }
            }
            catch (Exception e)
            {
                // Exception.ToString includes the type, message and stack trace, so callers get
                // the full text rather than a code.
                return e.ToString();
            }
        }

        /// <summary>
        /// Set by StartAutoImport and read by ExitAutoImport; a second StartAutoImport replaces
        /// both values.
        /// </summary>
        private Type typeAutoImport = null;
        private object objAutoImport = null;
        /// <summary>
        /// 税控发票自动导入： 
        /// 返回值为字符串
        /// 调用代码为： 调用方法的返回值
        /// </summary>
        public string StartAutoImport(string fplx)
        {
            // The steps must run in order: type parse, CanInvoice, GetCurrent for the code and
            // number, then form construction, property copying and the start handler. Any failure
            // returns exception text instead of the start message.
            try
            {
                Assembly AssemblyFptk = null;
                Assembly AssemblyBusinessObject = null;
                Assembly[] asm = AppDomain.CurrentDomain.GetAssemblies();
                // There is no break, so for each name the last matching assembly in the list wins.
                // If either is absent its variable stays null and the GetType call below throws.
                foreach (Assembly ass in asm)
                {
                    string name = ass.FullName;
                    if (name.Contains("Alritec.Fwkp.Fptk"))
                    {
                        AssemblyFptk = ass;
                    }
                    if (name.Contains("Alritec.Fwkp.BusinessObject"))
                    {

                        AssemblyBusinessObject = ass;
                    }
                }
                Type TYPEFPLX = AssemblyBusinessObject.GetType("Alritec.Fwkp.BusinessObject.InvoiceType2");
                // Case-insensitive, and a numeric string is also accepted; an unknown name throws
                // ArgumentException.
                var VFPLX = System.Enum.Parse(TYPEFPLX, fplx, true);

                string fpdm = string.Empty;
                string fphm = string.Empty;
                Type TYPEFpManager = AssemblyFptk.GetType("Alritec.Fwkp.Fptk.FpManager");
                object InstanceFpManager = Activator.CreateInstance(TYPEFpManager);
                MethodInfo CanInvoice = TYPEFpManager.GetMethod("CanInvoice");
                object[] Invoke_Params_CanInvoice = new object[] { VFPLX };
                object result_CanInvoice = CanInvoice.Invoke(InstanceFpManager, Invoke_Params_CanInvoice);

                // A bool boxed and converted with ToString gives "True" or "False", so any other
                // result type also takes this early return.
                if (result_CanInvoice.ToString() != "True")
                {
                    return "不能开具该类型发票";
                }

                MethodInfo GetCurrent = TYPEFpManager.GetMethod("GetCurrent");
                // The same one-element argument array is reused, so GetCurrent gets the same
                // parsed invoice type as CanInvoice.
                object result_GetCurrent = GetCurrent.Invoke(InstanceFpManager, Invoke_Params_CanInvoice);

                // The result is expected to be an array with the code at index 0 and the number at
                // index 1; anything else throws and is returned as text.
                object[] objFpdmFphm = result_GetCurrent as object[];
                fpdm = objFpdmFphm[0].ToString();
                fphm = objFpdmFphm[1].ToString();

                Type typeInvoiceForm_ZZS = AssemblyFptk.GetType("Alritec.Fwkp.Fptk.Form.InvoiceForm_ZZS");
                // The NonPublic|Instance flags allow a non-public constructor. It receives the
                // original fplx string, not the parsed enum value.
                object objInvoiceForm_ZZS = Activator.CreateInstance(typeInvoiceForm_ZZS, BindingFlags.NonPublic | BindingFlags.Instance, null, new object[] { fplx, fpdm, fphm }, null);
                // Reads a private field, so a missing or renamed field gives null here and the
                // GetValue call throws.
                FieldInfo _fpxx = typeInvoiceForm_ZZS.GetField("_fpxx", BindingFlags.NonPublic | BindingFlags.Instance);
                object objFpxx = _fpxx.GetValue(objInvoiceForm_ZZS);
                PropertyInfo[] proinfo = objFpxx.GetType().GetProperties();
                object currFplx = null;
                object currZyfplx = null;
                object currSlvlx = null;
                object CurFpdm = null;
                object CurFphm = null;
                // Matches properties by exact name; any property not found leaves its variable
                // null, and that null is passed on below.
                foreach (PropertyInfo property in proinfo)
                {
                    if (property.Name.ToString() == "InvoiceType")
                    {
                        currFplx = property.GetValue(objFpxx, null);
                        continue;
                    }
                    if (property.Name.ToString() == "InvoiceKindValue")
                    {
                        currZyfplx = property.GetValue(objFpxx, null);
                        continue;
                    }
                    if (property.Name.ToString() == "TaxRate")
                    {
                        currSlvlx = property.GetValue(objFpxx, null);
                        continue;
                    }
                    if (property.Name.ToString() == "InvoiceCode")
                    {
                        CurFpdm = property.GetValue(objFpxx, null);
                        continue;
                    }
                    if (property.Name.ToString() == "InvoiceNumber")
                    {
                        CurFphm = property.GetValue(objFpxx, null);
                        continue;
                    }

                }
                typeAutoImport = AssemblyFptk.GetType("Alritec.Fwkp.Fptk.Form.AutoImport");
                // Argument order is parsed type, tax rate, then kind value; CreateInstance chooses
                // the constructor by these runtime argument types.
                objAutoImport = Activator.CreateInstance(typeAutoImport, VFPLX, currSlvlx, currZyfplx);
                PropertyInfo[] AutoImportproinfo = objAutoImport.GetType().GetProperties();
                foreach (PropertyInfo property in AutoImportproinfo)
                {
                    if (property.Name.ToString() == "CurFpdm")
                    {
                        property.SetValue(objAutoImport, CurFpdm);
                        continue;
                    }
                    if (property.Name.ToString() == "CurFphm")
                    {
                        property.SetValue(objAutoImport, CurFphm);
                        continue;
                    }
                    if (property.Name.ToString() == "FPTKForm")
                    {
                        property.SetValue(objAutoImport, objInvoiceForm_ZZS);
                        continue;
                    }
                }
                // btnStart_Click is non-public, so the flags are required; this Form acts as the
                // sender, with an empty EventArgs.
                MethodInfo _fpxxMethod = typeAutoImport.GetMethod("btnStart_Click", BindingFlags.Instance | BindingFlags.NonPublic);
                object[] AutoImportBtnStart = new object[] {
                                this,
                                new EventArgs()
                            };
                _fpxxMethod.Invoke(objAutoImport, AutoImportBtnStart);


                // Returned once the start handler returns without throwing.
                return "开启自动导入";


            }
            catch (Exception e)
            {
                return e.ToString();
            }
        }

        /// <summary>
        /// Depends on the fields set by StartAutoImport; without one, typeAutoImport is null,
        /// GetMethod throws, and the exception text is returned.
        /// </summary>
        public string ExitAutoImport()
        {
            try
            {

                //结束自动导入
                MethodInfo btnExit_Click = typeAutoImport.GetMethod("btnExit_Click", BindingFlags.Instance | BindingFlags.NonPublic);
                object[] btnExit_ClickO = new object[] {
                this,
                new EventArgs()
                };
                // Targets the same object that StartAutoImport started, so the exit handler acts
                // on that instance.
                btnExit_Click.Invoke(objAutoImport, btnExit_ClickO);
                return "停止自动导入";
            }
            catch (Exception e)
            {
                return e.ToString();
            }
        }

        #region
        /// <summary>
        /// Sets only the form Name between SuspendLayout and ResumeLayout(false), so no layout pass
        /// is forced here.
        /// </summary>
        private void InitializeComponent()
        {
            this.SuspendLayout();
            // 
            // TaxInfoCom
            // 
            this.Name = "TaxInfoCom";
            this.ResumeLayout(false);

        }
        #endregion
    }
}
