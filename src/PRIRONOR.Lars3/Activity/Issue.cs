/*
 * Immutable pair of a category and a description, collected and classified by
 * PendingIssueProvider.
 */
namespace PRIRONOR.Lars3.Activity
{
    public class Issue
    {
        public IssueCategory IssueCategory { get; }
        public string Description { get; }

        public Issue(IssueCategory issueCategory, string description)
        {
            this.IssueCategory = issueCategory;
            this.Description = description;
        }
    }
}
