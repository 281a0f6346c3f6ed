/*
 * Holds a version text Ver and its Memo, both null by default.
 */
namespace ZalvaTec.Models
{
    public class UpdateModel
    {
        public string Ver { get; set; }

        public string Memo { get; set; }
    }
}
