#pragma warning disable 1591

namespace ImageResources
{
	using System.ComponentModel;
	using System.Diagnostics;
	using System.Diagnostics.CodeAnalysis;
	using System.Drawing;
	using System.Globalization;
	using System.Reflection;
	using System.Resources;
	using System.Runtime.CompilerServices;
	using System.Runtime.Versioning;
	
	
	/// <summary>
	///   一个强类型的资源类，用于查找本地化的字符串等。
	/// </summary>
	// 此类是由 StronglyTypedResourceBuilder
	// 类通过类似于 ResGen 或 Visual Studio 的工具自动生成的。
	// 若要添加或移除成员，请编辑 .ResX 文件，然后重新运行 ResGen
	// (以 /str 作为命令选项)，或重新生成 VS 项目。
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0"), DebuggerNonUserCode()]
    internal class ImageResourceStore
    {
        private static CultureInfo resourceCulture;
        static ResourceManager resourceMan;
        internal ImageResourceStore()
        {
        }
        internal static Bitmap ImageResource01()
        {
            var @object = Resources.GetObject(m8MUrKJwRyMgH9RNiEX.FeatureGate.bpoSWnitI5(69532), resourceCulture);
            var bitmap = (Bitmap)@object;
            return bitmap;
        }


        internal static Bitmap ImageResource02()
        {
            var @object = Resources.GetObject(m8MUrKJwRyMgH9RNiEX.FeatureGate.bpoSWnitI5(69540), resourceCulture);
            var bitmap = (Bitmap)@object;
            return bitmap;
        }


        internal static Bitmap ImageResource03()
        {
            var @object = Resources.GetObject(m8MUrKJwRyMgH9RNiEX.FeatureGate.bpoSWnitI5(69562), resourceCulture);
            var bitmap = (Bitmap)@object;
            return bitmap;
        }


        internal static Bitmap ImageResource04()
        {
            var @object = Resources.GetObject(m8MUrKJwRyMgH9RNiEX.FeatureGate.bpoSWnitI5(69606), resourceCulture);
            var bitmap = (Bitmap)@object;
            return bitmap;
        }


        internal static Bitmap ImageResource05()
        {
            var @object = Resources.GetObject(m8MUrKJwRyMgH9RNiEX.FeatureGate.bpoSWnitI5(69622), resourceCulture);
            var bitmap = (Bitmap)@object;
            return bitmap;
        }


        internal static Bitmap ImageResource06()
        {
            var @object = Resources.GetObject(m8MUrKJwRyMgH9RNiEX.FeatureGate.bpoSWnitI5(69640), resourceCulture);
            var bitmap = (Bitmap)@object;
            return bitmap;
        }


        internal static Bitmap ImageResource07()
        {
            var @object = Resources.GetObject(m8MUrKJwRyMgH9RNiEX.FeatureGate.bpoSWnitI5(69664), resourceCulture);
            var bitmap = (Bitmap)@object;
            return bitmap;
        }


        internal static Bitmap ImageResource08()
        {
            var @object = Resources.GetObject(m8MUrKJwRyMgH9RNiEX.FeatureGate.bpoSWnitI5(69690), resourceCulture);
            var bitmap = (Bitmap)@object;
            return bitmap;
        }


        internal static Bitmap ImageResource09()
        {
            var @object = Resources.GetObject(m8MUrKJwRyMgH9RNiEX.FeatureGate.bpoSWnitI5(69704), resourceCulture);
            var bitmap = (Bitmap)@object;
            return bitmap;
        }


        internal static Icon IconResource10()
        {
            var @object = Resources.GetObject(m8MUrKJwRyMgH9RNiEX.FeatureGate.bpoSWnitI5(69718), resourceCulture);
            var icon = (Icon)@object;
            return icon;
        }


        internal static Bitmap ImageResource11()
        {
            var @object = Resources.GetObject(m8MUrKJwRyMgH9RNiEX.FeatureGate.bpoSWnitI5(69730), resourceCulture);
            var bitmap = (Bitmap)@object;
            return bitmap;
        }


        internal static Bitmap ImageResource12()
        {
            var @object = Resources.GetObject(m8MUrKJwRyMgH9RNiEX.FeatureGate.bpoSWnitI5(69746), resourceCulture);
            var bitmap = (Bitmap)@object;
            return bitmap;
        }


        internal static Bitmap ImageResource13()
        {
            var @object = Resources.GetObject(m8MUrKJwRyMgH9RNiEX.FeatureGate.bpoSWnitI5(69756), resourceCulture);
            var bitmap = (Bitmap)@object;
            return bitmap;
        }


        internal static Bitmap ImageResource14()
        {
            var @object = Resources.GetObject(m8MUrKJwRyMgH9RNiEX.FeatureGate.bpoSWnitI5(69766), resourceCulture);
            var bitmap = (Bitmap)@object;
            return bitmap;
        }


        internal static Bitmap ImageResource15()
        {
            var @object = Resources.GetObject(m8MUrKJwRyMgH9RNiEX.FeatureGate.bpoSWnitI5(69784), resourceCulture);
            var bitmap = (Bitmap)@object;
            return bitmap;
        }


        internal static Bitmap ImageResource16()
        {
            var @object = Resources.GetObject(m8MUrKJwRyMgH9RNiEX.FeatureGate.bpoSWnitI5(69808), resourceCulture);
            var bitmap = (Bitmap)@object;
            return bitmap;
        }


        internal static Bitmap ImageResource17()
        {
            var @object = Resources.GetObject(m8MUrKJwRyMgH9RNiEX.FeatureGate.bpoSWnitI5(69834), resourceCulture);
            var bitmap = (Bitmap)@object;
            return bitmap;
        }


        internal static Bitmap ImageResource18()
        {
            var @object = Resources.GetObject(m8MUrKJwRyMgH9RNiEX.FeatureGate.bpoSWnitI5(69856), resourceCulture);
            var bitmap = (Bitmap)@object;
            return bitmap;
        }


        internal static Bitmap ImageResource19()
        {
            var @object = Resources.GetObject(m8MUrKJwRyMgH9RNiEX.FeatureGate.bpoSWnitI5(69914), resourceCulture);
            var bitmap = (Bitmap)@object;
            return bitmap;
        }


        internal static Bitmap ImageResource20()
        {
            var @object = Resources.GetObject(m8MUrKJwRyMgH9RNiEX.FeatureGate.bpoSWnitI5(69974), resourceCulture);
            var bitmap = (Bitmap)@object;
            return bitmap;
        }


        internal static Bitmap ImageResource21()
        {
            var @object = Resources.GetObject(m8MUrKJwRyMgH9RNiEX.FeatureGate.bpoSWnitI5(70010), resourceCulture);
            var bitmap = (Bitmap)@object;
            return bitmap;
        }


        internal static Bitmap ImageResource22()
        {
            var @object = Resources.GetObject(m8MUrKJwRyMgH9RNiEX.FeatureGate.bpoSWnitI5(70054), resourceCulture);
            var bitmap = (Bitmap)@object;
            return bitmap;
        }


        internal static Bitmap ImageResource23()
        {
            var @object = Resources.GetObject(m8MUrKJwRyMgH9RNiEX.FeatureGate.bpoSWnitI5(70098), resourceCulture);
            var bitmap = (Bitmap)@object;
            return bitmap;
        }


        internal static Bitmap ImageResource24()
        {
            var @object = Resources.GetObject(m8MUrKJwRyMgH9RNiEX.FeatureGate.bpoSWnitI5(70134), resourceCulture);
            var bitmap = (Bitmap)@object;
            return bitmap;
        }


        internal static Bitmap ImageResource25()
        {
            var @object = Resources.GetObject(m8MUrKJwRyMgH9RNiEX.FeatureGate.bpoSWnitI5(70178), resourceCulture);
            var bitmap = (Bitmap)@object;
            return bitmap;
        }


        internal static Bitmap ImageResource26()
        {
            var @object = Resources.GetObject(m8MUrKJwRyMgH9RNiEX.FeatureGate.bpoSWnitI5(70198), resourceCulture);
            var bitmap = (Bitmap)@object;
            return bitmap;
        }


        internal static Bitmap ImageResource27()
        {
            var @object = Resources.GetObject(m8MUrKJwRyMgH9RNiEX.FeatureGate.bpoSWnitI5(70246), resourceCulture);
            var bitmap = (Bitmap)@object;
            return bitmap;
        }


        internal static Bitmap ImageResource28()
        {
            var @object = Resources.GetObject(m8MUrKJwRyMgH9RNiEX.FeatureGate.bpoSWnitI5(70300), resourceCulture);
            var bitmap = (Bitmap)@object;
            return bitmap;
        }


        internal static Bitmap ImageResource29()
        {
            var @object = Resources.GetObject(m8MUrKJwRyMgH9RNiEX.FeatureGate.bpoSWnitI5(70356), resourceCulture);
            var bitmap = (Bitmap)@object;
            return bitmap;
        }


        internal static Bitmap ImageResource30()
        {
            var @object = Resources.GetObject(m8MUrKJwRyMgH9RNiEX.FeatureGate.bpoSWnitI5(70400), resourceCulture);
            var bitmap = (Bitmap)@object;
            return bitmap;
        }


        internal static Bitmap ImageResource31()
        {
            var @object = Resources.GetObject(m8MUrKJwRyMgH9RNiEX.FeatureGate.bpoSWnitI5(70446), resourceCulture);
            var bitmap = (Bitmap)@object;
            return bitmap;
        }


        internal static Bitmap ImageResource32()
        {
            var @object = Resources.GetObject(m8MUrKJwRyMgH9RNiEX.FeatureGate.bpoSWnitI5(70492), resourceCulture);
            var bitmap = (Bitmap)@object;
            return bitmap;
        }


        internal static Bitmap ImageResource33()
        {
            var @object = Resources.GetObject(m8MUrKJwRyMgH9RNiEX.FeatureGate.bpoSWnitI5(70540), resourceCulture);
            var bitmap = (Bitmap)@object;
            return bitmap;
        }


        internal static Bitmap ImageResource34()
        {
            var @object = Resources.GetObject(m8MUrKJwRyMgH9RNiEX.FeatureGate.bpoSWnitI5(70582), resourceCulture);
            var bitmap = (Bitmap)@object;
            return bitmap;
        }


        internal static Bitmap ImageResource35()
        {
            var @object = Resources.GetObject(m8MUrKJwRyMgH9RNiEX.FeatureGate.bpoSWnitI5(70594), resourceCulture);
            var bitmap = (Bitmap)@object;
            return bitmap;
        }


        internal static Bitmap ImageResource36()
        {
            var @object = Resources.GetObject(m8MUrKJwRyMgH9RNiEX.FeatureGate.bpoSWnitI5(70610), resourceCulture);
            var bitmap = (Bitmap)@object;
            return bitmap;
        }


        internal static Bitmap ImageResource37()
        {
            var @object = Resources.GetObject(m8MUrKJwRyMgH9RNiEX.FeatureGate.bpoSWnitI5(70636), resourceCulture);
            var bitmap = (Bitmap)@object;
            return bitmap;
        }


        internal static Bitmap ImageResource38()
        {
            var @object = Resources.GetObject(m8MUrKJwRyMgH9RNiEX.FeatureGate.bpoSWnitI5(70650), resourceCulture);
            var bitmap = (Bitmap)@object;
            return bitmap;
        }


        internal static Bitmap ImageResource39()
        {
            var @object = Resources.GetObject(m8MUrKJwRyMgH9RNiEX.FeatureGate.bpoSWnitI5(70680), resourceCulture);
            var bitmap = (Bitmap)@object;
            return bitmap;
        }


        internal static Bitmap ImageResource40()
        {
            var @object = Resources.GetObject(m8MUrKJwRyMgH9RNiEX.FeatureGate.bpoSWnitI5(70722), resourceCulture);
            var bitmap = (Bitmap)@object;
            return bitmap;
        }


        internal static Bitmap ImageResource41()
        {
            var @object = Resources.GetObject(m8MUrKJwRyMgH9RNiEX.FeatureGate.bpoSWnitI5(70766), resourceCulture);
            var bitmap = (Bitmap)@object;
            return bitmap;
        }


        internal static Bitmap ImageResource42()
        {
            var @object = Resources.GetObject(m8MUrKJwRyMgH9RNiEX.FeatureGate.bpoSWnitI5(70782), resourceCulture);
            var bitmap = (Bitmap)@object;
            return bitmap;
        }


        internal static Bitmap ImageResource43()
        {
            var @object = Resources.GetObject(m8MUrKJwRyMgH9RNiEX.FeatureGate.bpoSWnitI5(70800), resourceCulture);
            var bitmap = (Bitmap)@object;
            return bitmap;
        }


        internal static Bitmap ImageResource44()
        {
            var @object = Resources.GetObject(m8MUrKJwRyMgH9RNiEX.FeatureGate.bpoSWnitI5(70830), resourceCulture);
            var bitmap = (Bitmap)@object;
            return bitmap;
        }


        internal static Bitmap ImageResource45()
        {
            var @object = Resources.GetObject(m8MUrKJwRyMgH9RNiEX.FeatureGate.bpoSWnitI5(70842), resourceCulture);
            var bitmap = (Bitmap)@object;
            return bitmap;
        }


        internal static Bitmap ImageResource46()
        {
            var @object = Resources.GetObject(m8MUrKJwRyMgH9RNiEX.FeatureGate.bpoSWnitI5(70858), resourceCulture);
            var bitmap = (Bitmap)@object;
            return bitmap;
        }


        internal static Bitmap ImageResource47()
        {
            var @object = Resources.GetObject(m8MUrKJwRyMgH9RNiEX.FeatureGate.bpoSWnitI5(70870), resourceCulture);
            var bitmap = (Bitmap)@object;
            return bitmap;
        }


        internal static Bitmap ImageResource48()
        {
            var @object = Resources.GetObject(m8MUrKJwRyMgH9RNiEX.FeatureGate.bpoSWnitI5(70882), resourceCulture);
            var bitmap = (Bitmap)@object;
            return bitmap;
        }


        internal static Bitmap ImageResource49()
        {
            var @object = Resources.GetObject(m8MUrKJwRyMgH9RNiEX.FeatureGate.bpoSWnitI5(70900), resourceCulture);
            var bitmap = (Bitmap)@object;
            return bitmap;
        }


        internal static Bitmap ImageResource50()
        {
            var @object = Resources.GetObject(m8MUrKJwRyMgH9RNiEX.FeatureGate.bpoSWnitI5(70916), resourceCulture);
            var bitmap = (Bitmap)@object;
            return bitmap;
        }


        internal static Bitmap ImageResource51()
        {
            var @object = Resources.GetObject(m8MUrKJwRyMgH9RNiEX.FeatureGate.bpoSWnitI5(70928), resourceCulture);
            var bitmap = (Bitmap)@object;
            return bitmap;
        }


        internal static Bitmap ImageResource52()
        {
            var @object = Resources.GetObject(m8MUrKJwRyMgH9RNiEX.FeatureGate.bpoSWnitI5(70974), resourceCulture);
            var bitmap = (Bitmap)@object;
            return bitmap;
        }


        internal static Bitmap ImageResource53()
        {
            var @object = Resources.GetObject(m8MUrKJwRyMgH9RNiEX.FeatureGate.bpoSWnitI5(71020), resourceCulture);
            var bitmap = (Bitmap)@object;
            return bitmap;
        }


        /// <summary>
        /// The up scroll button of the navigation menu under the pointer.
        /// </summary>
        internal static Bitmap UpArrowHoverImage()
        {
            var @object = Resources.GetObject("UpArrowHoverImage", resourceCulture);
            var bitmap = (Bitmap)@object;
            return bitmap;
        }


        internal static Bitmap 修改分类
        {
            get
            {
                var @object = Resources.GetObject(m8MUrKJwRyMgH9RNiEX.FeatureGate.bpoSWnitI5(15502), resourceCulture);
                var bitmap = (Bitmap)@object;
                return bitmap;
            }
        }
        internal static Bitmap 增加分类
        {
            get
            {
                var @object = Resources.GetObject(m8MUrKJwRyMgH9RNiEX.FeatureGate.bpoSWnitI5(15436), resourceCulture);
                var bitmap = (Bitmap)@object;
                return bitmap;
            }
        }
        internal static Bitmap 显示名称
        {
            get
            {
                var @object = Resources.GetObject(m8MUrKJwRyMgH9RNiEX.FeatureGate.bpoSWnitI5(14944), resourceCulture);
                var bitmap = (Bitmap)@object;
                return bitmap;
            }
        }
        internal static Bitmap 显示编码
        {
            get
            {
                var @object = Resources.GetObject(m8MUrKJwRyMgH9RNiEX.FeatureGate.bpoSWnitI5(14882), resourceCulture);
                var bitmap = (Bitmap)@object;
                return bitmap;
            }
        }
        internal static Bitmap 编码族减位
        {
            get
            {
                var @object = Resources.GetObject(m8MUrKJwRyMgH9RNiEX.FeatureGate.bpoSWnitI5(16252), resourceCulture);
                var bitmap = (Bitmap)@object;
                return bitmap;
            }
        }
        internal static Bitmap 编码族删除
        {
            get
            {
                var @object = Resources.GetObject(m8MUrKJwRyMgH9RNiEX.FeatureGate.bpoSWnitI5(16314), resourceCulture);
                var bitmap = (Bitmap)@object;
                return bitmap;
            }
        }
        internal static Bitmap 编码族增位
        {
            get
            {
                var @object = Resources.GetObject(m8MUrKJwRyMgH9RNiEX.FeatureGate.bpoSWnitI5(16190), resourceCulture);
                var bitmap = (Bitmap)@object;
                return bitmap;
            }
        }
        internal static Bitmap 编码族管理
        {
            get
            {
                var @object = Resources.GetObject(m8MUrKJwRyMgH9RNiEX.FeatureGate.bpoSWnitI5(15374), resourceCulture);
                var bitmap = (Bitmap)@object;
                return bitmap;
            }
        }
		/// <summary>
		///   返回此类使用的缓存的 ResourceManager 实例。
		/// </summary>
		[global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
		internal static global::System.Resources.ResourceManager Resources
		{
			get
			{
				if (object.ReferenceEquals(resourceMan, null))
				{
					var temp = new global::System.Resources.ResourceManager("Np1ldbI9klZL4cF6ae.wSMsvRhlkU7TnfquCO", typeof(ImageResourceStore).Assembly);
					resourceMan = temp;
				}
				return resourceMan;
			}
		}
		
		/// <summary>
		///   使用此强类型资源类，为所有资源查找
		///   重写当前线程的 CurrentUICulture 属性。
		/// </summary>
		[global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
		internal static global::System.Globalization.CultureInfo Culture
		{
			set
			{
				resourceCulture = value;
			}
		}
	}
}
#pragma warning restore 1591
