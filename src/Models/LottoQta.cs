/*
 * Pairs a lot identifier with a quantity held as a double.
 */
namespace Models
{
    public class LottoQta
    {
        public string Lotto { get; set; } = string.Empty;
        public double Qta { get; set; }
    }
}
