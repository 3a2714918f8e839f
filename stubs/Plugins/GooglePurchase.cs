// Stands in for Prime31's GooglePurchase: one owned Google Play product with its purchase JSON and signature.
public class GooglePurchase
{
	public string productId;
	public string originalJson;
	public string signature;
}
