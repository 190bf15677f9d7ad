/*
 * Two classes describe data kept in Revit extensible storage through Revit.ES.Extension: each
 * implements IRevitEntity and carries a Schema attribute with a fixed GUID and name, and every
 * property marked Field is a field of that schema. The first class holds the state of the slab
 * rebar layout options: the selected rebar type, string lists that feed the drop-down choices, and
 * Model_ArrangeRebar rows for each rebar kind's grid. The second holds the settings for placing
 * special-shaped post-pouring belts. Because the GUID identifies a schema, renaming or retyping a
 * Field property means stored data no longer fits the declared shape.
 */
using Revit.ES.Extension;
using Revit.ES.Extension.Attributes;
using System;
using System.Collections.ObjectModel;

namespace Models
{
    /// <summary>
    /// 板筋布置信息
    /// </summary>
    [Schema("2211AC40-C487-48BE-835C-6593A3BD658A", "ArrangeRebarStorageData", Documentation = "布置板筋下拉选项")]
    public class Model_ArrangeRebarStorageData : IRevitEntity
    {
        /// <summary>
        /// 筋类型
        /// </summary>
        [Field(Documentation = "板筋类型")]
        public String ListBoxSelectedItem { get; set; }
        /// <summary>
        /// X向上部贯通筋
        /// </summary>
        [Field(Documentation = "X向上部贯通筋")]
        public ObservableCollection<string> XUpThroughRebars { get; set; }
        /// <summary>
        /// Y向上部贯通筋
        /// </summary>
        [Field(Documentation = "Y向上部贯通筋")]
        public ObservableCollection<string> YUpThroughRebars { get; set; }
        /// <summary>
        /// X向下部贯通筋
        /// </summary>
        [Field(Documentation = "X向下部贯通筋")]
        public ObservableCollection<string> XDownThroughRebars { get; set; }
        /// <summary>
        /// Y向下部贯通筋
        /// </summary>
        [Field(Documentation = "Y向下部贯通筋")]
        public ObservableCollection<string> YDownThroughRebars { get; set; }
        /// <summary>
        /// X向板面温度筋或抗裂筋
        /// </summary>
        [Field(Documentation = "X向板面温度筋或抗裂筋")]
        public ObservableCollection<string> XDirectionBoardSurfaces { get; set; }
        /// <summary>
        /// Y向板面温度筋或抗裂筋
        /// </summary>
        [Field(Documentation = "Y向板面温度筋或抗裂筋")]
        public ObservableCollection<string> YDirectionBoardSurfaces { get; set; }
        /// <summary>
        /// 配筋
        /// </summary>
        [Field(Documentation = "配筋")]
        public ObservableCollection<string> ReinforcingBarss { get; set; }
        /// <summary>
        /// 左端伸出支座长度
        /// </summary>
        [Field(Documentation = "左端伸出支座长度")]
        public ObservableCollection<string> LeftLengths { get; set; }
        /// <summary>
        /// 右端伸出支座长度
        /// </summary>
        [Field(Documentation = "右端伸出支座长度")]
        public ObservableCollection<string> RightLengths { get; set; }
        /// <summary>
        /// 支座筋长度
        /// </summary>
        [Field(Documentation = "支座筋长度")]
        public ObservableCollection<string> ExtendedLengths1 { get; set; }
        /// <summary>
        /// 延伸长度
        /// </summary>
        [Field(Documentation = "延伸长度")]
        public ObservableCollection<string> ExtendedLengths2 { get; set; }
        /// <summary>
        /// 放射段长度
        /// </summary>
        [Field(Documentation = "放射段长度")]
        public ObservableCollection<string> ExtendedLengths3 { get; set; }
        /// <summary>
        /// 锚固段长度
        /// </summary>
        [Field(Documentation = "锚固段长度")]
        public ObservableCollection<string> AnchorLengths { get; set; }
        /// <summary>
        /// 每侧加强筋
        /// </summary>
        [Field(Documentation = "每侧加强筋")]
        public ObservableCollection<string> Stiffeners { get; set; }
        /// <summary>
        /// 斜向加强筋
        /// </summary>
        [Field(Documentation = "斜向加强筋")]
        public ObservableCollection<string> ObliqueStiffeners { get; set; }
        /// <summary>
        /// 环形加强筋
        /// </summary>
        [Field(Documentation = "环形加强筋")]
        public ObservableCollection<string> RingStiffeners { get; set; }
        /// <summary>
        /// 斜向加强筋长度
        /// </summary>
        [Field(Documentation = "斜向加强筋长度")]
        public ObservableCollection<string> ObliqueStiffenerLengths { get; set; }
        /// <summary>
        /// 锚入板长度
        /// </summary>
        [Field(Documentation = "锚入板长度")]
        public ObservableCollection<string> AnchorIntoPlateLengths { get; set; }
        /// <summary>
        /// 贯通筋
        /// </summary>
        [Field(Documentation = "贯通筋")]
        public ObservableCollection<Model_ArrangeRebar> DataGridItemSource_GTJ { get; set; }
        /// <summary>
        /// 温度或抗裂筋
        /// </summary>
        [Field(Documentation = "温度或抗裂筋")]
        public ObservableCollection<Model_ArrangeRebar> DataGridItemSource_WDHKLJ { get; set; }
        /// <summary>
        /// 中间支座筋
        /// </summary>
        [Field(Documentation = "中间支座筋")]
        public ObservableCollection<Model_ArrangeRebar> DataGridItemSource_ZJZZJ { get; set; }
        /// <summary>
        /// 端支座筋
        /// </summary>
        [Field(Documentation = "端支座筋")]
        public ObservableCollection<Model_ArrangeRebar> DataGridItemSource_DZZJ { get; set; }
        /// <summary>
        /// 跨板支座筋
        /// </summary>
        [Field(Documentation = "跨板支座筋")]
        public ObservableCollection<Model_ArrangeRebar> DataGridItemSource_KBZZJ { get; set; }
        /// <summary>
        /// 延伸筋
        /// </summary>
        [Field(Documentation = "延伸筋")]
        public ObservableCollection<Model_ArrangeRebar> DataGridItemSource_YSJ { get; set; }
        /// <summary>
        /// 放射筋
        /// </summary>
        [Field(Documentation = "放射筋")]
        public ObservableCollection<Model_ArrangeRebar> DataGridItemSource_FSJ { get; set; }
        /// <summary>
        /// 矩形洞口补强筋
        /// </summary>
        [Field(Documentation = "矩形洞口补强筋")]
        public ObservableCollection<Model_ArrangeRebar> DataGridItemSource_JXDKBQJ { get; set; }
        /// <summary>
        /// 圆形洞口补强筋
        /// </summary>
        [Field(Documentation = "圆形洞口补强筋")]
        public ObservableCollection<Model_ArrangeRebar> DataGridItemSource_YXDKBQJ { get; set; }
        /// <summary>
        /// 墙底加强筋
        /// </summary>
        [Field(Documentation = "墙底加强筋")]
        public ObservableCollection<Model_ArrangeRebar> DataGridItemSource_QDJQJ { get; set; }
        /// <summary>
        /// 中间支座筋-弧形支座
        /// </summary>
        [Field(Documentation = "中间支座筋-弧形支座")]
        public ObservableCollection<Model_ArrangeRebar> DataGridItemSource_ZJZZJ_HXZZ { get; set; }
        /// <summary>
        /// 端支座筋-弧形支座
        /// </summary>
        [Field(Documentation = "端支座筋-弧形支座")]
        public ObservableCollection<Model_ArrangeRebar> DataGridItemSource_DZZJ_HXZZ { get; set; }

    }

    /// <summary>
    /// 保存布置异形后浇带配置对象
    /// </summary>
    [Schema("8A05CAD7-1860-41E7-9735-36225D8704EB", "CreateSpecialShapedPostPouringBeltSetting", Documentation = "保存布置异形后浇带配置")]
    public class CreateSpecialShapedPostPouringBeltSetting : IRevitEntity
    {
        /// <summary>
        /// This class's fields use a bare Field attribute with no Documentation text, unlike those
        /// of the first class; the property name as written is what names the value in this class.
        /// </summary>
        [Field]
        public String TQD { get; set; }
        /// <summary>
        /// KSDJ and the neighbouring string fields are plain single values, not lists, so only one
        /// choice per setting is kept rather than the option lists the first class stores.
        /// </summary>
        [Field]
        public String KSDJ { get; set; }
        [Field]
        public String JZFS { get; set; }
        /// <summary>
        /// Prefix uses the lowercase string keyword, which is the same System.String type as the
        /// capitalised String on the lines above, so all four text settings share one field type.
        /// </summary>
        [Field]
        public string Prefix { get; set; }
        /// <summary>
        /// IsHJD and IsZF1 are the only bool fields in either class; every other stored property is
        /// a string or an ObservableCollection.
        /// </summary>
        [Field]
        public bool IsHJD { get; set; }
        /// <summary>
        /// IsZF1 is a plain flag like IsHJD, and a newly constructed instance starts with both set
        /// to false until they are assigned.
        /// </summary>
        [Field]
        public bool IsZF1 { get; set; }
    }
}
