using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using System.Globalization;
using System.Resources;

namespace DragDropDemo.Resources
{
    [GeneratedCode("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0"), DebuggerNonUserCode]
    public class Strings
    {
        private ResourceManager resourceMan;
        private CultureInfo resourceCulture;

        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public CultureInfo Culture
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

        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public ResourceManager ResourceManager
        {
            get
            {
                if (object.ReferenceEquals(resourceMan, null))
                {
                    resourceMan = new ResourceManager("DragDropDemo.Resources.Strings", typeof(Strings).Assembly);
                }
                return resourceMan;
            }
        }

        public string strAlpha
        {
            get
            {
                return ResourceManager.GetString("strAlpha", resourceCulture);
            }
        }

        public string strApplicationName
        {
            get
            {
                return ResourceManager.GetString("strApplicationName", resourceCulture);
            }
        }

        public string strB
        {
            get
            {
                return ResourceManager.GetString("strB", resourceCulture);
            }
        }

        public string strCamera
        {
            get
            {
                return ResourceManager.GetString("strCamera", resourceCulture);
            }
        }

        public string strColor
        {
            get
            {
                return ResourceManager.GetString("strColor", resourceCulture);
            }
        }

        public string strCustomSize
        {
            get
            {
                return ResourceManager.GetString("strCustomSize", resourceCulture);
            }
        }

        public string strDowloadStackTooltip
        {
            get
            {
                return ResourceManager.GetString("strDowloadStackTooltip", resourceCulture);
            }
        }

        public string strEnteryourText
        {
            get
            {
                return ResourceManager.GetString("strEnteryourText", resourceCulture);
            }
        }

        public string strFillandKeepAspectRatio
        {
            get
            {
                return ResourceManager.GetString("strFillandKeepAspectRatio", resourceCulture);
            }
        }

        public string strFirstPageTooltip
        {
            get
            {
                return ResourceManager.GetString("strFirstPageTooltip", resourceCulture);
            }
        }

        public string strFont
        {
            get
            {
                return ResourceManager.GetString("strFont", resourceCulture);
            }
        }

        public string strFontSize
        {
            get
            {
                return ResourceManager.GetString("strFontSize", resourceCulture);
            }
        }

        public string strG
        {
            get
            {
                return ResourceManager.GetString("strG", resourceCulture);
            }
        }

        public string strHeight
        {
            get
            {
                return ResourceManager.GetString("strHeight", resourceCulture);
            }
        }

        public string strJPEGQuality
        {
            get
            {
                return ResourceManager.GetString("strJPEGQuality", resourceCulture);
            }
        }

        public string strKeepAspectRatio
        {
            get
            {
                return ResourceManager.GetString("strKeepAspectRatio", resourceCulture);
            }
        }

        public string strLogin
        {
            get
            {
                return ResourceManager.GetString("strLogin", resourceCulture);
            }
        }

        public string strLoginFailed
        {
            get
            {
                return ResourceManager.GetString("strLoginFailed", resourceCulture);
            }
        }

        public string strLoginSuccess
        {
            get
            {
                return ResourceManager.GetString("strLoginSuccess", resourceCulture);
            }
        }

        public string strMessage
        {
            get
            {
                return ResourceManager.GetString("strMessage", resourceCulture);
            }
        }

        public string strNeedLogin
        {
            get
            {
                return ResourceManager.GetString("strNeedLogin", resourceCulture);
            }
        }

        public string strOK
        {
            get
            {
                return ResourceManager.GetString("strOK", resourceCulture);
            }
        }

        public string strPassword
        {
            get
            {
                return ResourceManager.GetString("strPassword", resourceCulture);
            }
        }

        public string strPublish
        {
            get
            {
                return ResourceManager.GetString("strPublish", resourceCulture);
            }
        }

        public string strR
        {
            get
            {
                return ResourceManager.GetString("strR", resourceCulture);
            }
        }

        public string strRotate
        {
            get
            {
                return ResourceManager.GetString("strRotate", resourceCulture);
            }
        }

        public string strSave
        {
            get
            {
                return ResourceManager.GetString("strSave", resourceCulture);
            }
        }

        public string strStretch
        {
            get
            {
                return ResourceManager.GetString("strStretch", resourceCulture);
            }
        }

        public string strStretchType
        {
            get
            {
                return ResourceManager.GetString("strStretchType", resourceCulture);
            }
        }

        public string strText
        {
            get
            {
                return ResourceManager.GetString("strText", resourceCulture);
            }
        }

        public string strUpload
        {
            get
            {
                return ResourceManager.GetString("strUpload", resourceCulture);
            }
        }

        public string strUserName
        {
            get
            {
                return ResourceManager.GetString("strUserName", resourceCulture);
            }
        }

        public string strUserNameError
        {
            get
            {
                return ResourceManager.GetString("strUserNameError", resourceCulture);
            }
        }

        public string strUserPasswordError
        {
            get
            {
                return ResourceManager.GetString("strUserPasswordError", resourceCulture);
            }
        }

        public string strUserURL
        {
            get
            {
                return ResourceManager.GetString("strUserURL", resourceCulture);
            }
        }

        public string strWidth
        {
            get
            {
                return ResourceManager.GetString("strWidth", resourceCulture);
            }
        }

        public Strings()
        {
        }
    }
}
