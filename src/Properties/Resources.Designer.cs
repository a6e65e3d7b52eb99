using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using System.Runtime.CompilerServices;

namespace GlobalParams.Properties {
  
  
  /// <summary>
  ///   一个强类型的资源类，用于查找本地化的字符串等。
  /// </summary>
  // 此类是由 StronglyTypedResourceBuilder
  // 类通过类似于 ResGen 或 Visual Studio 的工具自动生成的。
  // 若要添加或移除成员，请编辑 .ResX 文件，然后重新运行 ResGen
  // (以 /str 作为命令选项)，或重新生成 VS 项目。
  [GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
  [DebuggerNonUserCodeAttribute()]
  internal class Resources {
    private static global::System.Resources.ResourceManager resourceMan;
    private static global::System.Globalization.CultureInfo resourceCulture;
    [global::System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    internal Resources()
    {
    }
		/// <summary>
    ///   返回此类使用的缓存的 ResourceManager 实例。
    /// </summary>
    [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
    internal static global::System.Resources.ResourceManager ResourceManager {
      [MethodImpl(MethodImplOptions.NoInlining)]
      get {
        if (resourceMan == null) {
          resourceMan = new global::System.Resources.ResourceManager("GlobalParams.Properties.Resources", typeof(Resources).Assembly);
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
      [MethodImpl(MethodImplOptions.NoInlining)]
      get {
        return resourceCulture;
      }
      [MethodImpl(MethodImplOptions.NoInlining)]
      set 
			{
        resourceCulture = value;
      }
    }
    
      [MethodImpl(MethodImplOptions.NoInlining)]
      internal static byte[] GetResourceBytes()
      {
        return ((byte[])(ResourceManager.GetObject("SetupLoding", resourceCulture)));
      }
    }
}
