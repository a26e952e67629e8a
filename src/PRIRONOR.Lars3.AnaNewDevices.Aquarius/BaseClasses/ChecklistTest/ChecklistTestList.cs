using System.Collections.Generic;
using System.Linq;
using PRIRONOR.Lars3.Activity.Checklist;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.ChecklistTest
{
    /// <summary>
    /// Implements <see cref="ITestList"/> for <see cref="IChecklistTestItem"/>
    /// </summary>
    /// <seealso cref="ITestList" />
    public class ChecklistTestList : ITestList, IUniqueExtension
    {
        private readonly IChecklistItemOption[] _checklistOptions;

        /// <summary>
        /// Title of test
        /// </summary>
        public string Title { get; }

        /// <summary>
        /// Test list
        /// </summary>
        public IEnumerable<IChecklistTestItem> TestList { get; protected set; }

        /// <summary>
        /// Create output values 
        /// </summary>
        /// <returns>List of output values</returns>
        public IChecklistItemOption[] CreateOptions()
        {
            // Returns new copies of the options on every call, so a change to one caller's options
            // is not seen by other callers.
            return _checklistOptions
                .Select(option => (IChecklistItemOption)new AquariusChecklistItemOption
                    {
                        Name = option.Name,
                        NameKey = option.NameKey,
                        RelatedResult = option.RelatedResult,
                        IsChecked = option.IsChecked
                    })
                .ToArray();
        }

        /// <summary>
        /// Create new
        /// </summary>
        /// <param name="testList">List of tests</param>
        /// <param name="title">Title</param>
        public ChecklistTestList(IEnumerable<IChecklistTestItem> testList, string title)
        {
            TestList = testList;
            Title = title;

            var list = new List<IChecklistItemOption>();
            // Options are copied from the first test only. An empty test list gives an empty
            // array.
            var firstOption = TestList.FirstOrDefault();

            if (firstOption != null)
            {
                foreach (var option in firstOption.Options)
                {
                    // Copies name, key, result and checked state as they are now. Later changes to
                    // the source options are not reflected.
                    list.Add(
                        new AquariusChecklistItemOption
                            {
                                Name = option.Name,
                                NameKey = option.NameKey,
                                RelatedResult = option.RelatedResult,
                                IsChecked = option.IsChecked
                            });
                }
            }

            _checklistOptions = list.ToArray();
        }
    }
}
