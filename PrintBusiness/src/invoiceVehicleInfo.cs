namespace PrintBusiness {
    /// <summary>
    /// Every field is a plain string, so numbers and timestamps keep whatever text they were given.
    /// An unset field stays null rather than empty.
    /// </summary>
    public class invoiceVehicleInfo {
        /// <summary>
        /// id combines mainid with a custom code, so it is not unique on its own without both
        /// parts.
        /// </summary>
        public string id;//主键，由mainid和自定义编码组合
        public string sid;//flow_no，按顺序增加
        public string vehicleType;//车辆类型
        public string brandModel;//厂牌型号
        public string productOrigin;//原产地(厂址)
        public string certificate;//合格证书号
        public string importCerNum;//进出口证明书号
        public string insOddNum;//商检单号
        public string engineNum;//发动机号
        public string vehicleCode;//VIN
        public string intactCerNum;//完税证明书
        public string tonnage;//吨位
        public string maxCapacity;//限乘人数
        public string taxOfficeCode;//税务机关代码
        public string taxOfficeName;//税务机关名称
        public string idNumOrgCode;//身份证号/组织机构代码证
        public string manufacturerName;//生产厂家
        public string createTime;//创建时间
        public string updateTime;//更新时间
        //extend
        public string spbm;//商品税编
        public string organizeType;//购方单位类型
        public string licenseNumber;//运输工具牌照号码
        public string registerCertNo;//车辆登记证书登记编号
        public string vehicleManagementName;//车辆管理部门名称
        /// <summary>
        /// The seller fields describe the vehicle sales unit printed on the invoice.
        /// </summary>
        public string sellerName;//车辆销售单位名称
        public string sellerTaxnum;//纳税人识别号
        public string sellerAddress;//车辆销售单位地址
        public string sellerPhone;//车辆销售单位电话
    }
}
