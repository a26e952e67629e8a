/*
 * Builds the certificate report for this device: front-page title, procedure text, merged As
 * Found/As Left test sections, a reference-material section, a summary table, and the XML
 * generator that writes it out. The base report calls these overrides and passes in the content
 * items and result dictionaries they read. Merging moves result tables out of the content tree
 * into new sections, renaming item ids and retitling items. Chart pictures of the two phases go
 * into one picture table. GetAsLeftStartingIndex and the GetControlIndex lookup walk ContentItem,
 * the report's flat list of content children, by index.
 */
using System;
using System.Collections.Generic;
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.PdkDb.Data;
using PRIRONOR.Lars3.AnaNewDevices.Osmanthus.BaseClasses.CustomerReportXmlGenerators;
using PRIRONOR.Lars3.AnaNewDevices.Osmanthus.Properties;
using PRIRONOR.Lars3.CustomerReportFunctions;
using PRIRONOR.Lars3.CustomerReportFunctions.CustomerReportItems;
using PRIRONOR.Lars3.CustomerReportFunctions.Interfaces;
using PRIRONOR.Lars3.CustomerReportFunctions.ReportHelper;
using PRIRONOR.Lars3.CustomerReportGenerators;
using PRIRONOR.Lars3.Properties;
using PRIRONOR.Lars3.WorkflowBase.CustomerReportXmlGenerators.CertificateReport;
using PRIRONOR.Lars3.WorkflowBase.Report.DefineNextSteps;
using Table = PRIRONOR.Lars3.CustomerReportFunctions.CustomerReportItems.Table;
using Text = PRIRONOR.Lars3.Properties.Text;

namespace PRIRONOR.Lars3.AnaNewDevices.Osmanthus.CustomerReportXmlGenerators
{
	public class OsmanthusCertificateReport : OsmanthusCertificateBaseReport
	{
		protected override string FrontPageTitle => OsmanthusText.CertificateFrontPageTitle;

		protected override string ProcedureText 
		{
			get
			{
				var procedureText = OsmanthusText.CertificateReportProcedure;

				// The last workflow control (the one the next-step choice writes on finishing): its
				// first child, when it is the FinishOption with NoCleaningRepairOrAdjustment, appends
				// that note to the procedure text.
				var index = GetControlIndex(TypeOfControl.WorkflowControl);

				var item = ContentItem.getChild(index);

				// With no children there is no finish option to test, so the plain procedure text
				// is returned.
				if (item.getNoOfChildren() <= 0)
				{
					return procedureText;
				}

				var testOption = item.getChild(0);

				if
				(
					testOption.getItemId() == "FinishOption" &&
					testOption.getTitle() == FinishTestOption.NoCleaningRepairOrAdjustment.ToString()
				)
				{
					procedureText += OsmanthusText.NoCleaningRepairOrAdjustment;
				}

				return procedureText;
			}
		}

		public OsmanthusCertificateReport
		(
			ICustomerReport customerReport,
			string deviceName = ""
		) : base(customerReport, deviceName)
		{
			// Constructor intentionally left empty.
		}

		/// <summary>
		/// Builds one "MergedTestResults" section per listed test, in list order, and keeps only
		/// sections that received children. A negative index in either dictionary means that phase
		/// has no result table for the test. Each listed test must have a key in both dictionaries,
		/// or the indexer throws. Items are moved from the content tables into the new section, and
		/// their ids and titles are changed in place.
		/// </summary>
		protected override List<Section> GetMergedAsFoundAsLeftSections
		(
			ICustomerReportItem content,
			Dictionary<object, int> lastAsFoundIndex,
			Dictionary<object, int> lastAsLeftIndex
		)
		{
			var testList = new List<OsmanthusTest>
			{
				OsmanthusTest.PhotometricAccuracy1A,
				OsmanthusTest.PhotometricAccuracy2A,
				OsmanthusTest.WavelengthAccuracy,
				OsmanthusTest.Straylight,
				OsmanthusTest.PhotometricNoise1A,
				OsmanthusTest.PhotometricNoise2A,
				OsmanthusTest.PhotometricNoiseNoRefFile,
				OsmanthusTest.BaselineFlatness
			};

			var mergedSection = new List<Section>();

			foreach (var test in testList)
			{
				var section = new Section
				(
					"MergedTestResults",
					OsmanthusTableHelper
						.MeasurementSectionTitle[test]
				);

				switch (test)
				{
					default:
						ICustomerReportPictureTable mergedPictureData = null;

						// Each as-found child gets the AsFound suffix on its id, except
						// ReferenceUsed. `id` holds the id from before the rename, so the checks
						// below still match the plain names.
						if (lastAsFoundIndex[test] >= 0)
						{
							var asFoundTableChild = content
								.getChild(lastAsFoundIndex[test]);

							for (var i = 0; i < asFoundTableChild.getNoOfChildren(); i++)
							{
								var child = asFoundTableChild.getChild(i);

								var id = child.getItemId();
								if(id != "ReferenceUsed")
								{
									child.setItemId
									(
										$"{child.getItemId()}{CertificateWorkflowSection.AsFound}"
									);
								}
								

								// Apart from WavelengthAccuracy, an as-found chart is held back in
								// mergedPictureData so the as-left chart can join it. For
								// WavelengthAccuracy it is added directly under its suffixed id. A
								// ChartEmfData child that is not a picture table also falls
								// through and is added directly.
								if
								(
									test != OsmanthusTest.WavelengthAccuracy &&
									id == "ChartEmfData"
								)
								{
									if (child is ICustomerReportPictureTable item)
									{
										mergedPictureData = new PictureTable(item);

										continue;
									}
								}

								section.addChild(ref child);
							}
						}

						if (lastAsLeftIndex[test] >= 0)
						{
							var asLeftTablecitem = content
								.getChild(lastAsLeftIndex[test]);

							for (var i = 0; i < asLeftTablecitem.getNoOfChildren(); i++)
							{
								var asLeftChild = asLeftTablecitem.getChild(i);

								var id = asLeftChild.getItemId();
								if (id != "ReferenceUsed")
								{
									asLeftChild.setItemId
									(
										$"{asLeftChild.getItemId()}{CertificateWorkflowSection.AsLeft}"
									);
								}								

								// As-left tables can carry the As Found title, so it is swapped
								// for As Left.
								if (asLeftChild.getTitle() == OsmanthusText.AsFound)
								{
									asLeftChild.setTitle(OsmanthusText.AsLeft);
								}

								// Every as-left ChartEmfData item is either merged or dropped,
								// never added on its own. If no as-found chart was kept, the
								// as-left pictures are relabelled As Left, and a single one gets a
								// blank placed in front so it sits in the second slot. Otherwise
								// only the first as-left picture is appended to the as-found
								// chart.
								if (id == "ChartEmfData")
								{
									var asleftPictureTable = asLeftChild as ICustomerReportPictureTable;

									if ((mergedPictureData == null) && (asleftPictureTable != null))
									{
										foreach (var pictureData in asleftPictureTable.PictureData)
										{
											pictureData
												.UpdateHeader(OsmanthusText.AsLeft);
										}

										if (asleftPictureTable.PictureData.Count == 1)
										{
											asleftPictureTable.PictureData.Insert
											(
												0,
												new PictureData()
											);
										}

										mergedPictureData = new PictureTable(asleftPictureTable);
									}
									else if(asleftPictureTable != null && asleftPictureTable.PictureData.Count > 0)
									{
										mergedPictureData.PictureData.Add(asleftPictureTable.PictureData[0]);
									}
								}
								else
								{
									section.addChild(ref asLeftChild);
								}
							}
						}

						// A one-picture chart is padded with a blank so charts with a single
						// picture end up with two slots. Worked cases: found and left, one picture
						// each, gives [AsFound, AsLeft]. Only left gives [blank, AsLeft]. Only
						// found gives [AsFound, blank].
						if (mergedPictureData != null)
						{
							if (mergedPictureData.PictureData.Count == 1)
							{
								mergedPictureData.PictureData.Add(new PictureData());
							}

							ICustomerReportItem tempMergedPictureData = mergedPictureData;
							section.addChild(ref tempMergedPictureData);
						}

						if (section.hasChildren())
						{
							mergedSection.Add(section);
						}

						break;
				}
			}

			return mergedSection;
		}

		protected override XmlGenerator GetXmlGenerator
		(
			string filename,
			ICustomerReport inReport
		) => new OsmanthusCertificateXmlGenerator(filename, inReport);

		/// <summary>
		/// Gathers the reference-material tools of both phases into one section, ordered by the
		/// filter list. For each filter type, all as-found matches come first and then all as-left
		/// matches. Tools whose item id is not in the list are left out, and a tool present in both
		/// phases appears twice.
		/// </summary>
		protected override Section CreateSectionBeforeRemarks(int startIndexOfSection)
		{
			var section = new Section
			(
				"ReferenceMaterial",
				OsmanthusText.TestReferenceMaterial
			);

			var mergedToolList = GetCertificationToolsSection(CertificateWorkflowSection.AsFound);

			var mergedToALsoolList = GetCertificationToolsSection(CertificateWorkflowSection.AsLeft);

			var filterItemIdList = new List<string>
			{
				EFilterType.Holmium600To700.ToString(),
				EFilterType.Neon585.ToString(),
				EFilterType.Neon703.ToString(),
				EFilterType.Argon840.ToString(),
				EFilterType.Didymium.ToString()
			};

			foreach (var itemId in filterItemIdList)
			{
				for (int i = 0; i < mergedToolList.getNoOfChildren(); i++)
				{
					var mergedTool = mergedToolList.getChild(i);

					if (mergedTool.getItemId() == itemId)
					{
						section.addChild(ref mergedTool);
					}
				}

				for (int i = 0; i < mergedToALsoolList.getNoOfChildren(); i++)
				{
					var mergedTool = mergedToALsoolList.getChild(i);

					if (mergedTool.getItemId() == itemId)
					{
						section.addChild(ref mergedTool);
					}
				}
			}

			return section;
		}

		protected override int GetAsLeftStartingIndex(int currentIndex)
		{
			var startingIndex = currentIndex;

			var itemCount = ContentItem.getNoOfChildren();

			// The result is the index after the last TransmittanceRaw result that is directly
			// followed by a workflow control not marked NotTested; if none is found, currentIndex
			// is returned unchanged. The framework's control enums have no TestResults,
			// TransmittanceRaw or NotTested, so those item ids are compared as written.
			for (var index = currentIndex; index < itemCount; index++)
			{
				var child = ContentItem.getChild(index);

				var id = child.getItemId();

				if (id != "TestResults")
				{
					continue;
				}

				if (child.getTitle() != "TransmittanceRaw")
				{
					continue;
				}

				// A TransmittanceRaw result at the very end has no following control, so it cannot
				// move the start.
				if (index + 1 >= itemCount)
				{
					continue;
				}

				var nextChild = ContentItem.getChild(index + 1);

				if (nextChild.getItemId() != TypeOfControl.WorkflowControl.ToString())
				{
					continue;
				}

				if (nextChild.getTitle() == "NotTested")
				{
					continue;
				}

				startingIndex = index + 1;
			}

			return startingIndex;
		}

		public Section GetCertificationToolsSection
		(
			CertificateWorkflowSection workflowSection
		) => GetSectionUsingItemId("ReferenceMaterial", workflowSection);

		/// <summary>
		/// Returns the value of each child of the as-found "ListOfConfigFilesUsed" section, in
		/// child order. It returns an empty list when that section has no children.
		/// </summary>
		public List<string> GetListOfConfigFilesUsed()
		{
			var configFiles = new List<string>();

			var section = GetSectionUsingItemId
			(
				"ListOfConfigFilesUsed",
				CertificateWorkflowSection.AsFound
			);

			var nrOfConfigItems = section.getNoOfChildren();

			for (var index = 0; index < nrOfConfigItems; index++)
			{
				configFiles.Add(section.getChild(index).getValue());
			}

			return configFiles;
		}

		/// <summary>
		/// Adds one row per test where at least one phase Passed or Failed; tests with neither are
		/// skipped. Every as-found key must also be in asLeftResults, and the keys must be
		/// OsmanthusTest values for the cast. Worked case: as-found Passed and as-left Canceled
		/// gives a row with Passed and NA.
		/// </summary>
		protected override Section CreateSummarySection
		(
			Dictionary<object, ExecutorResult> asFoundResults,
			Dictionary<object, ExecutorResult> asLeftResults
		)
		{
			var summarySection = new Section("Summary", OsmanthusText.Summary);

			var table = TableBuilder.createTable
			(
				"",
				"",
				Text.AsFound,
				Text.AsLeft
			);

			foreach (var asFoundResult in asFoundResults)
			{
				var setting = false;

				if
				(
					asFoundResult.Value == ExecutorResult.Passed ||
					asFoundResult.Value == ExecutorResult.Failed ||
					asLeftResults[asFoundResult.Key] == ExecutorResult.Passed ||
					asLeftResults[asFoundResult.Key] == ExecutorResult.Failed
				)
				{
					setting = true;
				}

				if (!setting)
				{
					continue;
				}

				string description;

				// The photometric tests get the accuracy or noise label with the absorbance level,
				// or Air for the run without a reference file. All other tests use their enum
				// display name.
				switch ((OsmanthusTest) asFoundResult.Key)
				{
					case OsmanthusTest.PhotometricAccuracy1A:
						description = $"{OsmanthusText.PhotometricAccuracy} - 1 A";
						break;
					case OsmanthusTest.PhotometricAccuracy2A:
						description = $"{OsmanthusText.PhotometricAccuracy} - 2 A";
						break;
					case OsmanthusTest.PhotometricNoise1A:
						description = $"{OsmanthusText.PhotometricNoise} - 1 A";
						break;
					case OsmanthusTest.PhotometricNoise2A:
						description = $"{OsmanthusText.PhotometricNoise} - 2 A";
						break;
					case OsmanthusTest.PhotometricNoiseNoRefFile:
						description = $"{OsmanthusText.PhotometricNoise} - {OsmanthusText.Air}";
						break;
					default:
						description = OsmanthusTableHelper.GetEnumStringName((Enum) asFoundResult.Key);
						break;
				}

				TableBuilder.addDataRowToTable
				(
					table,
					"",
					description,
					asFoundResults[asFoundResult.Key] == ExecutorResult.Passed
						? OsmanthusText.Passed
						: asFoundResults[asFoundResult.Key] == ExecutorResult.Failed
							? OsmanthusText.Failed
							: OsmanthusText.NA,
					asLeftResults[asFoundResult.Key] == ExecutorResult.Passed
						? OsmanthusText.Passed
						: asLeftResults[asFoundResult.Key] == ExecutorResult.Failed
							? OsmanthusText.Failed
							: OsmanthusText.NA
				);
			}

			summarySection.addChild(ref table);

			return summarySection;
		}
	}
}
