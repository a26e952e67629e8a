using System;
using System.Linq;
using PRIRONOR.Lars3.Workflow;
using System.Windows;
using System.Xml.XPath;
using System.Xml.Serialization;
using System.ComponentModel.DataAnnotations;
using PRIRONOR.Lars3.WorkflowBase.StdWfActivities.Preparation;

namespace PRIRONOR.Lars3.WorkflowBase.WorkflowPro.StdChapter
{
    /// <summary>
    /// Preparation
    /// </summary>
    public class StdPreparationChapter : SingleActivityChapter
    {
        private PreparationConfiguration _PreparationConfiguration;

        /// <summary>
        /// StdPreparationChapter constructor
        /// </summary>
        /// <param name="chapterName">Chapter Name</param>
        /// <param name="factory">Activitiy Factory (from double-veritcal navigation)</param>
        /// <param name="ActivityTitle">The title of the activity</param>
        public StdPreparationChapter(string chapterName,
                                         IActivityFactory factory,
                                         IWorkflowBaseProHandle workflowhandle,
                                         string ActivityTitle,
                                         PreparationConfiguration config = null)
          : base(chapterName, factory, workflowhandle, typeof(PreparationActivity), ActivityTitle, true, null)
        {
            // A missing config falls back to default settings, so the field is never null after
            // construction.
            if (config == null)
            {
                this._PreparationConfiguration = new PreparationConfiguration();
            }
            else
            {
                _PreparationConfiguration = config;
            }
        }

        /// <summary>
        /// Gets activity configuration.
        /// </summary>
        /// <param name="workflowItem">The workflow item.</param>
        /// <param name="activityType">The type of activity.</param>
        /// <param name="activityConfiguration">The configuration for a certain activityType known when this chapter was constructed, e.g. in a .Done method.</param>
        /// <returns></returns>
        /// <exception cref="System.Exception">
        /// Error: WorkflowItem not a part of the chapter 
        /// </exception>
        public override object GetActivityConfiguration(IWorkflowItem workflowItem, Type activityType, object activityConfiguration)
        {
            // Membership is checked before the type, so an item outside this chapter throws even
            // for other activity types.
            if (!Items.Contains(workflowItem))
            {
                throw new Exception("Error: WorkflowItem not a part of the chapter " + this.Name);
            }

            if (typeof(PreparationActivity) == activityType)
            {
                // The chapter's own settings replace the incoming object only when it is already a
                // PreparationConfiguration; any other object passes through unchanged.
                if (activityConfiguration is PreparationConfiguration)
                {
                    return this._PreparationConfiguration;
                }
            }
            // Other activity types, and preparation requests whose configuration is not a
            // PreparationConfiguration, get back exactly what the caller supplied.
            return activityConfiguration;
        }

    }
}
