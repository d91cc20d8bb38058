/*
 * Holds one self-update change-log entry: component name, version, default language name, a code
 * string and a feature dictionary. Each setter stores the value and then calls OnPropertyChanged
 * with the property's name, without comparing old and new values first.
 */
using SyreBex.Common.Mvvm;
using System.Collections.Generic;

namespace SyreBex.Model
{
    /// <summary>
    /// 自升级更新日志（V3.4版本新需求）
    /// 目前仅包含如下属性：
    /// ComponentName;  //组件名称
    /// Version;        //版本号
    /// Feature;        //特性
    /// DefaultLanguageName; //默认语言名
    /// </summary>
    /// 
    public class SelfUpdateChangeLogDetails : BindableBase
    {
        /// <summary>
        /// 组件名称
        /// </summary>
        private string _componentName = "";
        /// <summary>
        /// All four strings start empty rather than null, so readers can use them without a null
        /// check unless a caller assigns null.
        /// </summary>
        public string ComponentName
        {
            set
            {
                _componentName = value;
                // The name is passed as a string literal, so renaming a property means updating
                // that text too; the same holds for every setter here.
                this.OnPropertyChanged("ComponentName");
            }
            get
            {
                return _componentName;
            }
        }

        /// <summary>
        /// 版本号
        /// </summary>
        private string _version = "";
        public string Version
        {
            set
            {
                _version = value;
                this.OnPropertyChanged("Version");
            }
            get
            {
                return _version;
            }
        }

        /// <summary>
        /// 默认语言名
        /// </summary>
        private string _defaultLanguageName = "";
        public string DefaultLanguageName
        {
            set
            {
                _defaultLanguageName = value;
                this.OnPropertyChanged("DefaultLanguageName");
            }
            get
            {
                return _defaultLanguageName;
            }
        }

        private string _code = "";
        public string Code
        {
            set
            {
                _code = value;
                this.OnPropertyChanged("Code");
            }
            get
            {
                return _code;
            }
        }

        /// <summary>
        /// 特性
        /// </summary>
        private Dictionary<string, string> _feature = new Dictionary<string, string>();
        /// <summary>
        /// Feature starts as an empty dictionary; adding or removing entries in place does not pass
        /// through this setter, so no OnPropertyChanged call happens for such edits.
        /// </summary>
        public Dictionary<string, string> Feature
        {
            set
            {
                _feature = value;
                this.OnPropertyChanged("Feature");
            }
            get
            {
                return _feature;
            }
        }
    }
}
