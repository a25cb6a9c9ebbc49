/*
 * Plain data holder for a branch's ID, name and status flag.
 */
namespace TerminalManager.Entities
{
    public class Branch
    {
        public int BranchID { get; set; }
        public string BranchName { get; set; }
        public bool Status { get; set; }

        public Branch() { }
    }
}
