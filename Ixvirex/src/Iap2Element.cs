using System;

[Serializable]
public class Iap2Element : Element
{
    public int Order;
    public int PaymentSchemeId;//依据物品编号
	public string PaymentSchemeTitle;//依据物品名称
	public int Type;//支付类型
    public string ProductIcon;//支付道具图标
    public string LargessId;//赠送道具编号
    public string LargessInfo;//赠送道具说明
    public string Title;//标题
    public string Description;//描述
    public string PriceBtn;//普通购买客户端价格
    public bool Hot; // 热卖
    public bool Show; // 展示
    public string ProductId; // 产品ID
}
