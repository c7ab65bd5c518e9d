using Newtonsoft.Json;

using EvdaTra.DB;
using EvdaTra.Log;

namespace EvdaTra.Vch
{
    public static class VchServiceUtils_OperateBill
    {
        /// <summary>
        /// 打开的方式
        /// </summary>
        public enum VchOpenType : int
        {
            /// <summary>
            /// 新增
            /// </summary>
            New = 0,

            /// <summary>
            /// 编辑
            /// </summary>
            Edit,

            /// <summary>
            /// 查看
            /// </summary>
            Show,

            /// <summary>
            /// 重审
            /// </summary>
            Accept = 4,

            /// <summary>
            /// 全部审核
            /// </summary>
            PassAll,

            /// <summary>
            /// 转单
            /// </summary>
            Change,
        }

        /// <summary>
        /// 使用的单据列
        /// </summary>
        public enum VchUseColumn : int
        {
            /// <summary>
            /// 默认列
            /// </summary>
            DefaultColumn = 0,

            /// <summary>
            /// 件数列
            /// </summary>
            PackColumn,

            /// <summary>
            /// 库存单位列
            /// </summary>
            DBUnitColumn,
        }
    }
}
