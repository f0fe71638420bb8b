using System.CodeDom.Compiler;
using System.Diagnostics;
using System.Resources;

namespace Resources {
[DebuggerNonUserCode]
[GeneratedCode("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
internal partial class AppResources
{
  private static ResourceManager resourceMan;
  private static System.Globalization.CultureInfo resourceCulture;

  internal AppResources()
  {
  }

  [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
  internal static ResourceManager ResourceManager
  {
    get
    {
      if (resourceMan != null)
        return resourceMan;
      resourceMan = new ResourceManager("Resources.AppResources", typeof (AppResources).Assembly);
      return resourceMan;
    }
  }

  [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
  internal static System.Globalization.CultureInfo Culture
  {
    get
    {
      return resourceCulture;
    }
    set
    {
      resourceCulture = value;
    }
  }

  internal static System.Drawing.Bitmap About
  {
    get
    {
      return (System.Drawing.Bitmap) ResourceManager.GetObject("About", resourceCulture);
    }
  }

  internal static System.Drawing.Icon Icon
  {
    get
    {
      return (System.Drawing.Icon) ResourceManager.GetObject("Icon", resourceCulture);
    }
  }

  internal static string Logo
  {
    get
    {
      return ResourceManager.GetString("Logo", resourceCulture);
    }
  }

  internal static byte[] SplashLogo
  {
    get
    {
      return (byte[]) ResourceManager.GetObject("SplashLogo", resourceCulture);
    }
  }

  internal static string LogoFull
  {
    get
    {
      return ResourceManager.GetString("LogoFull", resourceCulture);
    }
  }
}
}
