// Stands in for Prime31's GoogleSkuInfo: the store's entry for one product id.
public class GoogleSkuInfo
{
	public string productId;
}
