// Stand-in of the app store's billing, which is not rebuilt: nothing is sold here. Every purchase
// answers unpaid; only a test's own call to AnswerPaid may make it pay.
public static class Store
{
    static bool paid;

    /// <summary>For tests only: whether later purchases go through.</summary>
    public static void AnswerPaid(bool value) { paid = value; }

    public static bool Purchase(string productId) { return paid; }
}
