using Prism.Mvvm;
namespace Models
{
    /// <summary>
    /// 板筋验算数据类型
    /// </summary>
    [Revit.ES.Extension.Attributes.Schema("6E0DC33E-2219-4D49-8A54-F5A9D991BD76", "RebarData", Documentation = "板筋属性")]
    public class Model_ArrangeRebar : BindableBase, Revit.ES.Extension.IRevitEntity
    {
        //是否选择
        private bool isCheck;
        //X向上部贯通筋
        private string xUpThroughRebar;
        //Y向上部贯通筋
        private string yUpThroughRebar;
        //X向下部贯通筋
        private string xDownThroughRebar;
        //Y向下部贯通筋
        private string yDownThroughRebar;
        //X向板面温度筋或抗裂筋
        private string xDirectionBoardSurface;
        //Y向板面温度筋或抗裂筋
        private string yDirectionBoardSurface;
        //配筋
        private string reinforcingBars;
        //左端伸出支座长度
        private string leftLength;
        //右端伸出支座长度
        private string rightLength;
        //伸出支座长度
        private string extendedLength;
        //伸出方向
        private string extendDirection;
        //锚固段长度
        private string anchorLength;
        //每侧加强筋
        private string stiffener;
        //斜向加强筋
        private string obliqueStiffener;
        //环形加强筋
        private string ringStiffener;
        //斜向加强筋长度
        private string obliqueStiffenerLength;
        //锚入板长度
        private string anchorIntoPlateLength;
        /// <summary>
        /// The Schema GUID on this class identifies the entity stored in the Revit document, so it
        /// must stay fixed once data has been saved under it. This constructor leaves every string
        /// null and IsCheck false. Nothing in this class parses or validates the values, so
        /// lengths, directions and bar specifications stay free text.
        /// </summary>
        public Model_ArrangeRebar() { }
        /// <summary>
        /// 含有初始值的构造函数
        /// </summary>
        /// <param name="item"></param>
        public Model_ArrangeRebar(Model_ArrangeRebar item)
        {
            // A copy always starts unselected, whatever the source's IsCheck is.
            this.IsCheck = false;
            // A null item throws here. Strings are immutable, so sharing them with the source
            // keeps the copy independent. Every assignment goes through its setter, so each raises
            // PropertyChanged during construction.
            this.XUpThroughRebar = item.XUpThroughRebar;
            this.YUpThroughRebar = item.YUpThroughRebar;
            this.XDownThroughRebar = item.XDownThroughRebar;
            this.YDownThroughRebar = item.YDownThroughRebar;
            this.XDirectionBoardSurface = item.XDirectionBoardSurface;
            this.YDirectionBoardSurface = item.YDirectionBoardSurface;
            this.ReinforcingBars = item.ReinforcingBars;
            this.LeftLength = item.LeftLength;
            this.RightLength = item.RightLength;
            this.ExtendedLength = item.ExtendedLength;
            this.ExtendDirection = item.ExtendDirection;
            this.AnchorLength = item.AnchorLength;
            this.Stiffener = item.Stiffener;
            this.ObliqueStiffener = item.ObliqueStiffener;
            this.RingStiffener = item.RingStiffener;
            this.ObliqueStiffenerLength = item.ObliqueStiffenerLength;
            this.AnchorIntoPlateLength = item.AnchorIntoPlateLength;
        }
        /// <summary>
        /// 是否选择
        /// </summary>
        [Revit.ES.Extension.Attributes.Field(Documentation = "选择")]
        public bool IsCheck
        {
            get => isCheck;
            set
            {
                // The field is written and the change is announced even when the new value equals
                // the old one. A write with the same value therefore still triggers every
                // listener.
                isCheck = value;
                // The literal must match the property name exactly. WPF bindings listen for the
                // property's own name, so a mismatch leaves bound controls showing stale values.
                // Renaming a property means updating its string too.
                RaisePropertyChanged("IsCheck");
            }
        }
        /// <summary>
        /// X向上部贯通筋
        /// </summary>
        [Revit.ES.Extension.Attributes.Field(Documentation = "X向上部贯通筋")]
        public string XUpThroughRebar
        {
            get => xUpThroughRebar;
            set
            {
                xUpThroughRebar = value;
                // Same rule as IsCheck: the notified name must equal the property name, or bound
                // cells stop refreshing.
                RaisePropertyChanged("XUpThroughRebar");
            }
        }
        /// <summary>
        /// Y向上部贯通筋
        /// </summary>
        [Revit.ES.Extension.Attributes.Field(Documentation = "Y向上部贯通筋")]
        public string YUpThroughRebar
        {
            get => yUpThroughRebar;
            set
            {
                yUpThroughRebar = value;
                RaisePropertyChanged("YUpThroughRebar");
            }
        }
        /// <summary>
        /// X向下部贯通筋
        /// </summary>
        [Revit.ES.Extension.Attributes.Field(Documentation = "X向下部贯通筋")]
        public string XDownThroughRebar
        {
            get => xDownThroughRebar;
            set
            {
                xDownThroughRebar = value;
                RaisePropertyChanged("XDownThroughRebar");
            }
        }
        /// <summary>
        /// Y向下部贯通筋
        /// </summary>
        [Revit.ES.Extension.Attributes.Field(Documentation = "Y向下部贯通筋")]
        public string YDownThroughRebar
        {
            get => yDownThroughRebar;
            set
            {
                yDownThroughRebar = value;
                RaisePropertyChanged("YDownThroughRebar");
            }
        }
        /// <summary>
        /// X向板面温度筋或抗裂筋
        /// </summary>
        [Revit.ES.Extension.Attributes.Field(Documentation = "X向板面温度筋或抗裂筋")]
        public string XDirectionBoardSurface
        {
            get => xDirectionBoardSurface;
            set
            {
                xDirectionBoardSurface = value;
                RaisePropertyChanged("XDirectionBoardSurface");
            }
        }
        /// <summary>
        /// Y向板面温度筋或抗裂筋
        /// </summary>
        [Revit.ES.Extension.Attributes.Field(Documentation = "Y向板面温度筋或抗裂筋")]
        public string YDirectionBoardSurface
        {
            get => yDirectionBoardSurface;
            set
            {
                yDirectionBoardSurface = value;
                RaisePropertyChanged("YDirectionBoardSurface");
            }
        }
        /// <summary>
        /// 配筋
        /// </summary>
        [Revit.ES.Extension.Attributes.Field(Documentation = "配筋")]
        public string ReinforcingBars
        {
            get => reinforcingBars;
            set
            {
                // Every string property follows the same pattern. A null or empty value is stored
                // and announced like any other.
                reinforcingBars = value;
                RaisePropertyChanged("ReinforcingBars");
            }
        }
        /// <summary>
        /// 左端伸出支座长度
        /// </summary>
        [Revit.ES.Extension.Attributes.Field(Documentation = "左端伸出支座长度")]
        public string LeftLength
        {
            get => leftLength;
            set
            {
                leftLength = value;
                RaisePropertyChanged("LeftLength");
            }
        }
        /// <summary>
        /// 右端伸出支座长度
        /// </summary>
        [Revit.ES.Extension.Attributes.Field(Documentation = "右端伸出支座长度")]
        public string RightLength
        {
            get => rightLength;
            set
            {
                rightLength = value;
                RaisePropertyChanged("RightLength");
            }
        }
        /// <summary>
        /// 伸出支座长度
        /// </summary>
        [Revit.ES.Extension.Attributes.Field(Documentation = "伸出支座长度")]
        public string ExtendedLength
        {
            get => extendedLength;
            set
            {
                // ExtendedLength is kept separately from LeftLength and RightLength. Setting one
                // never updates the others, so callers must keep them consistent.
                extendedLength = value;
                RaisePropertyChanged("ExtendedLength");
            }
        }
        /// <summary>
        /// 伸出方向
        /// </summary>
        [Revit.ES.Extension.Attributes.Field(Documentation = "伸出方向")]
        public string ExtendDirection
        {
            get => extendDirection;
            set
            {
                extendDirection = value;
                RaisePropertyChanged("ExtendDirection");
            }
        }
        /// <summary>
        /// 锚固段长度
        /// </summary>
        [Revit.ES.Extension.Attributes.Field(Documentation = "锚固段长度")]
        public string AnchorLength
        {
            get => anchorLength;
            set
            {
                anchorLength = value;
                RaisePropertyChanged("AnchorLength");
            }
        }
        /// <summary>
        /// 每侧加强筋
        /// </summary>
        [Revit.ES.Extension.Attributes.Field(Documentation = "每侧加强筋")]
        public string Stiffener
        {
            get => stiffener;
            set
            {
                stiffener = value;
                RaisePropertyChanged("Stiffener");
            }
        }
        /// <summary>
        /// 斜向加强筋
        /// </summary>
        [Revit.ES.Extension.Attributes.Field(Documentation = "斜向加强筋")]
        public string ObliqueStiffener
        {
            get => obliqueStiffener;
            set
            {
                obliqueStiffener = value;
                RaisePropertyChanged("ObliqueStiffener");
            }
        }
        /// <summary>
        /// 环形加强筋
        /// </summary>
        [Revit.ES.Extension.Attributes.Field(Documentation = "环形加强筋")]
        public string RingStiffener
        {
            get => ringStiffener;
            set
            {
                ringStiffener = value;
                RaisePropertyChanged("RingStiffener");
            }
        }
        /// <summary>
        /// 斜向加强筋长度
        /// </summary>
        [Revit.ES.Extension.Attributes.Field(Documentation = "斜向加强筋长度")]
        public string ObliqueStiffenerLength
        {
            get => obliqueStiffenerLength;
            set
            {
                obliqueStiffenerLength = value;
                RaisePropertyChanged("ObliqueStiffenerLength");
            }
        }
        /// <summary>
        /// 锚入板长度
        /// </summary>
        [Revit.ES.Extension.Attributes.Field(Documentation = "锚入板长度")]
        public string AnchorIntoPlateLength
        {
            get => anchorIntoPlateLength;
            set
            {
                // Adding a property means adding a field, a setter that notifies its own name, and
                // a matching line in the copy constructor. Without that line, copies would leave
                // the new value null.
                anchorIntoPlateLength = value;
                RaisePropertyChanged("AnchorIntoPlateLength");
            }
        }

    }
}
