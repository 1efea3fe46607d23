namespace MovieMaker
{
    /// <summary>
    /// Row of the promo code table: the code, the product it unlocks, and how many licences it may
    /// generate (Max) against how many it has (Generated). A OneTime code cannot be redeemed twice.
    /// </summary>
    public class PromoCode
    {
        public int Id { set; get; }
        public string Code { set; get; }
        public string ProductId { set; get; }
        public bool OneTime { set; get; }
        public int Max { set; get; }
        public int Generated { set; get; }
    }
}
