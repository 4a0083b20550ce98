/*
 * Holds six string values in two groups of three, one built around a code and one around a name,
 * each with an identifier field and an old-server field. Like FpModel, each member is a plain
 * property over a private field, and the constructor sets every field to string.Empty. Its
 * namespace is spelled Alritec.Framework, while the sibling files use Alritec.FrameWork, and
 * because C# is case-sensitive these are separate namespaces.
 */
using System;

namespace Alritec.Framework.MainForm.Wsbg
{
    /// <summary>
    /// 行业上传修改信息
    /// </summary>
    public class HYSQModel
    {
        /// <summary>
        /// 应标识号
        /// </summary>
        public String Hysqdm_name
        {
            get => this._Hysqdm_name;
            set => this._Hysqdm_name = value;
        }
        /// <summary>
        /// 行业协会商会代码
        /// </summary>
        public String HysqCode
        {
            get => this._HysqCode;
            set => this._HysqCode = value;
        }
        /// <summary>
        /// 旧服务器行业协会商会代码
        /// </summary>
        public String Hysqdm_old
        {
            get => this._Hysqdm_old;
            set => this._Hysqdm_old = value;
        }
        /// <summary>
        /// 应标识号
        /// </summary>
        public String Hysqmc_name
        {
            get => this._Hysqmc_name;
            set => this._Hysqmc_name = value;
        }
        /// <summary>
        /// 行业协会商会名称
        /// </summary>
        public String HysqName
        {
            get => this._HysqName;
            set => this._HysqName = value;
        }
        /// <summary>
        /// 旧服务器行业协会商会名称
        /// </summary>
        public String Hysqmc_old
        {
            get => this._Hysqmc_old;
            set => this._Hysqmc_old = value;
        }

        /// <summary>
        /// The setters assign without any checks, so a null stored here is returned as null.
        /// </summary>
        private String _Hysqdm_name;
        private String _HysqCode;
        private String _Hysqdm_old;
        private String _Hysqmc_name;
        private String _HysqName;
        private String _Hysqmc_old;

        /// <summary>
        /// Values from an object initializer are applied after this constructor runs, so they
        /// replace these empty defaults.
        /// </summary>
        public HYSQModel()
        {
            this._Hysqdm_name = string.Empty;
            this._HysqCode = string.Empty;
            this._Hysqdm_old = string.Empty;
            this._Hysqmc_name = string.Empty;
            this._HysqName = string.Empty;
            this._Hysqmc_old = string.Empty;
        }
    }
}
