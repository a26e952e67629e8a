/*
 * Keeps issues in a private observable list and exposes them only through a read-only wrapper.
 * Consumers can observe changes, but only this class's methods modify the list. HasWarnings and
 * HasErrors scan the current list on every read.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace PRIRONOR.Lars3.Activity
{
    
    public class PendingIssueProvider : IPendingIssueProvider
    {
        private ReadOnlyObservableCollection<Issue> _readOnlyIssues;
        private readonly ObservableCollection<Issue> _issues = new ObservableCollection<Issue>();

        public ReadOnlyObservableCollection<Issue> Issues
        {
            get
            {
                // Created once on first access. The wrapper reflects later changes to _issues, so
                // the same instance stays valid.
                if (_readOnlyIssues == null)
                {
                    _readOnlyIssues = new ReadOnlyObservableCollection<Issue>(_issues);
                }
                return _readOnlyIssues;
            }
        }

        public bool HasWarnings => _issues.Any(i => i.IssueCategory == IssueCategory.Warning);
        public bool HasErrors => _issues.Any(i => i.IssueCategory == IssueCategory.Error);

        public void ClearIssues()
        {
            _issues.Clear();
        }

        public void AddIssue(Issue issue)
        {
            // Issue has no equality override, so this only stops the same instance from being
            // added twice. Two issues with equal category and text are both added.
            if (!_issues.Contains(issue))
            {
                _issues.Add(issue);
            }
        }

        public void RemoveIssue(Issue issue)
        {
            _issues.Remove(issue);
        }
    }
}
