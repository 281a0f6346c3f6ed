/*
 * Pairs a Name, empty by default, with an integer Id.
 */
namespace ZalvaTec.Models
{
    public class ComboxModel
    {
        public string Name { get; set; } = string.Empty;

        public int Id { get; set; }
    }
}
