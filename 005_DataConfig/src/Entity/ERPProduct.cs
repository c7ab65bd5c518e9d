/*
 * Numbers ERP products from 1 to 10, with 0 reserved for None.
 */
namespace DataConfig.Entity
{
    public enum ERPProduct
    {
        None=0,
        DRP = 1,
        HuiHuang = 2,
        FenXiao = 3,
        FuZhuangNet = 4,
        FuZhuangMuYing = 5,
        HHOnline = 6,
        FuZhuangS = 7,
        CaiMao = 8,
        CaiMaoNet = 9,
        QianFang = 10
    }
}
