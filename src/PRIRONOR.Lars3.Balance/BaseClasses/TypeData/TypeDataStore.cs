using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using PRIRONOR.Lars3.Core;

namespace PRIRONOR.Lars3.Balance.BaseClasses.TypeData
{
    /// <summary>
    /// The type data of the balance models, read from the files TypeData/*.xml in the shared
    /// extension folder of the installation:
    /// &lt;TypeData&gt;&lt;Model Designation="..." PartNumber="..."&gt;&lt;TypeDataSet Key="KD" Tdnr="..."/&gt;&lt;/Model&gt;
    /// &lt;Element Type="HW" Number="..."&gt;&lt;Command&gt;...&lt;/Command&gt;&lt;/Element&gt;&lt;/TypeData&gt;.
    /// Without files the store holds no models.
    /// </summary>
    public class TypeDataStore : ITypeDataStore, ISharedExtension
    {
        private readonly object _sync = new object();
        private readonly string _folder;
        private List<BalanceModel> _balanceModels;
        private Dictionary<Tuple<TypeDataElementType, string>, TypeDataElement> _elements;

        public TypeDataStore(DeploymentInfo deploymentInfo)
        {
            if (deploymentInfo == null) throw new ArgumentNullException(nameof(deploymentInfo));
            _folder = Path.Combine(deploymentInfo.SharedPath, "TypeData");
        }

        public IReadOnlyCollection<BalanceModel> BalanceModels
        {
            get
            {
                Initialize();
                return _balanceModels;
            }
        }

        /// <summary>
        /// Reads the files once; later calls keep what was read.
        /// </summary>
        public void Initialize()
        {
            lock (_sync)
            {
                if (_balanceModels != null)
                {
                    return;
                }

                var models = new List<BalanceModel>();
                var elements = new Dictionary<Tuple<TypeDataElementType, string>, TypeDataElement>();
                var files = Directory.Exists(_folder) ? Directory.GetFiles(_folder, "*.xml").OrderBy(f => f) : Enumerable.Empty<string>();
                foreach (var root in files.Select(f => XDocument.Load(f).Root))
                {
                    foreach (var modelElement in root.Elements("Model"))
                    {
                        var model = new BalanceModel((string)modelElement.Attribute("Designation"), (string)modelElement.Attribute("PartNumber"));
                        foreach (var set in modelElement.Elements("TypeDataSet"))
                        {
                            var key = (TypeDataSetKey)Enum.Parse(typeof(TypeDataSetKey), (string)set.Attribute("Key"));
                            model.AddTypeDataSet(new TypeDataSet(model, key, new Tdnr((string)set.Attribute("Tdnr"))));
                        }

                        models.Add(model);
                    }

                    foreach (var element in root.Elements("Element"))
                    {
                        var type = (TypeDataElementType)Enum.Parse(typeof(TypeDataElementType), (string)element.Attribute("Type"));
                        var number = (string)element.Attribute("Number");
                        elements[Tuple.Create(type, number)] = new TypeDataElement(type, number, element.Elements("Command").Select(c => c.Value).ToList());
                    }
                }

                _elements = elements;
                _balanceModels = models;
            }
        }

        public BalanceModel SearchModel(string designation)
        {
            var model = BalanceModels.FirstOrDefault(m => m.Designation == designation);
            if (model == null)
            {
                throw new KeyNotFoundException("No type data for the model " + designation);
            }

            return model;
        }

        public TypeDataElement GetTypeDataElement(TypeDataElementType type, string number)
        {
            Initialize();
            TypeDataElement element;
            if (!_elements.TryGetValue(Tuple.Create(type, number), out element))
            {
                throw new KeyNotFoundException("No type data element " + type + " " + number);
            }

            return element;
        }
    }
}
