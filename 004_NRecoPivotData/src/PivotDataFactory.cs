/*
 * Turns a PivotDataConfiguration (aggregator names with parameter arrays, plus dimensions) into a
 * PivotData, and turns an existing IPivotData back into such a configuration. Each aggregator kind
 * is one AggregatorRegistration: a creator delegate that builds the factory from parameters, and a
 * getter that extracts those parameters again. Each registration is stored twice, under its name
 * and under its factory type. Create resolves aggregator configs by name, and GetConfiguration
 * resolves factories by runtime type. The constructor registers the built-in kinds, and
 * RegisterAggregator can add or replace entries afterwards.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace NReco.PivotData {
	public class PivotDataFactory
	{
		IDictionary<string,AggregatorRegistration> namedRegs = new Dictionary<string, AggregatorRegistration>();
		IDictionary<Type, AggregatorRegistration> typedRegs = new Dictionary<Type, AggregatorRegistration>();

		public PivotDataFactory() {
			namedRegs = new Dictionary<string, AggregatorRegistration>();
			typedRegs = new Dictionary<Type, AggregatorRegistration>();

			initAggregators();
		}

		/// <summary>
		/// Writes the same registration into both lookups, overwriting any earlier entry with that
		/// name or type, and returns this so calls can be chained. If a new name reuses an already
		/// registered type, the old name still creates that type, but GetConfiguration will report
		/// the new name.
		/// </summary>
		public PivotDataFactory RegisterAggregator( string name, Type t, Func<Type, object[], IAggregatorFactory> create, Func<IAggregatorFactory,object[]> getParams ) {
			var reg = new AggregatorRegistration() {
				Name = name, AggregatorType = t, Creator = create, ParamsGetter = getParams
			};
			namedRegs[name] = reg;
			typedRegs[t] = reg;
			return this;
		}

		/// <summary>
		/// The field name must be the first parameter. A null array, an empty array, or a first
		/// element that converts to a null or whitespace string throws ArgumentException, with the
		/// factory type's name at the start of the message.
		/// </summary>
		static string mandatoryField(Type fType, object[] prms ) {
			if (prms==null || prms.Length==0 || String.IsNullOrWhiteSpace(Convert.ToString(prms[0]))) {
				throw new ArgumentException( fType.Name+Resources.LazyStringTable.GetString11() );
			}
			return Convert.ToString(prms[0]);
		}

		/// <summary>
		/// Every built-in except the first expects the field name at prms[0]. Each params getter
		/// emits values at the same positions the creator reads, so GetConfiguration output can be
		/// passed back to Create.
		/// </summary>
		void initAggregators() {
			RegisterAggregator(Resources.LazyStringTable.GetString12(),
				typeof(CountAggregatorFactory), (f, prms) => new CountAggregatorFactory() , f=> null );
			RegisterAggregator(Resources.LazyStringTable.GetString13(),
					typeof( SumAggregatorFactory), (f,prms) => new SumAggregatorFactory( mandatoryField(f, prms) ),
					f => new object[] { ((SumAggregatorFactory)f).Field }
				);
			RegisterAggregator(Resources.LazyStringTable.GetString14(),
					typeof( MinAggregatorFactory), (f,prms) => new MinAggregatorFactory( mandatoryField(f, prms) ),
					f => new object[] { ((MinAggregatorFactory)f).Field }
				);
			RegisterAggregator(Resources.LazyStringTable.GetString15(),
					typeof( MaxAggregatorFactory), (f,prms) => new MaxAggregatorFactory( mandatoryField(f, prms) ),
					f => new object[] { ((MaxAggregatorFactory)f).Field }
				);
			RegisterAggregator(Resources.LazyStringTable.GetString16(),
					typeof( AverageAggregatorFactory), (f,prms) => new AverageAggregatorFactory( mandatoryField(f, prms) ),
					f => new object[] { ((AverageAggregatorFactory)f).Field }
				);
			RegisterAggregator(Resources.LazyStringTable.GetString17(),
					typeof( CountUniqueAggregatorFactory), (f,prms) => new CountUniqueAggregatorFactory( mandatoryField(f, prms) ),
					f => new object[] { ((CountUniqueAggregatorFactory)f).Field }
				);
			RegisterAggregator(Resources.LazyStringTable.GetString18(),
					typeof( ListUniqueAggregatorFactory), (f,prms) => new ListUniqueAggregatorFactory( mandatoryField(f, prms) ),
					f => new object[] { ((ListUniqueAggregatorFactory)f).Field }
				);
			RegisterAggregator(Resources.LazyStringTable.GetString19(),
					typeof( ListAggregatorFactory), (f,prms) => new ListAggregatorFactory( mandatoryField(f, prms) ),
					f => new object[] { ((ListAggregatorFactory)f).Field }
				);
			RegisterAggregator(Resources.LazyStringTable.GetString20(),
					typeof( VarianceAggregatorFactory), (f,prms) => {
						var valueType = VarianceAggregatorValueType.StdDev;
						// The optional second parameter is parsed as a VarianceAggregatorValueType
						// name, ignoring case. If it is missing or null, StdDev is kept. Text that
						// names no member makes Enum.Parse throw.
						if (prms!=null && prms.Length>1 && prms[1]!=null) {
							valueType = (VarianceAggregatorValueType)Enum.Parse(typeof(VarianceAggregatorValueType), prms[1].ToString(), true);
						}
						return new VarianceAggregatorFactory( mandatoryField(f, prms), valueType );
					},
					f => new object[] { ((VarianceAggregatorFactory)f).Field, ((VarianceAggregatorFactory)f).ValueType.ToString() }
				);
			RegisterAggregator(Resources.LazyStringTable.GetString21(),
					typeof( QuantileAggregatorFactory), (f,prms) => {
						decimal quantileVal = 0.5M;
						// The second parameter is converted and parsed with the invariant culture.
						// For example, "0.9" gives 0.9, while "1.5", "abc" or a missing value all
						// fall back to 0.5.
						if (prms!=null && prms.Length>=2 && decimal.TryParse(Convert.ToString(prms[1], System.Globalization.CultureInfo.InvariantCulture),
								System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture, out quantileVal) ) {
							if (quantileVal<0.0M || quantileVal>1.0M) {
								quantileVal = 0.5M;
							}
						} else {
							quantileVal = 0.5M;
						}
						return new QuantileAggregatorFactory( mandatoryField(f, prms), quantileVal );
					},
					f => new object[] { ((QuantileAggregatorFactory)f).Field, ((QuantileAggregatorFactory)f).Quantile }
				);
			RegisterAggregator(Resources.LazyStringTable.GetString22(),
					typeof( ModeAggregatorFactory), (f,prms) => {
						var multimodal = false;
						if (prms!=null && prms.Length>1 && prms[1]!=null) {
							// If TryParse fails, for example on "yes", it sets multimodal to
							// false.
							Boolean.TryParse(Convert.ToString(prms[1]), out multimodal);
						}
						return new ModeAggregatorFactory( mandatoryField(f, prms), multimodal );
					},
					f => new object[] { ((ModeAggregatorFactory)f).Field, ((ModeAggregatorFactory)f).Multimodal }
				);
		}

		public virtual PivotData Create( PivotDataConfiguration cfg ) {
			// Rejects a null config, an empty or missing aggregator list, and null dimensions
			// before any factory is built.
			if (cfg==null)  throw new ArgumentNullException(Resources.LazyStringTable.GetString23(), Resources.LazyStringTable.GetString24());
			if (cfg.Aggregators==null || cfg.Aggregators.Length<1 ) throw new ArgumentException(Resources.LazyStringTable.GetString25());
			if (cfg.Dimensions==null)  throw new ArgumentException(Resources.LazyStringTable.GetString26());

			var aggrFactories = createAggregatorFactory(cfg.Aggregators);
			// A single aggregator is used directly rather than wrapped. GetConfiguration handles
			// both shapes.
			IAggregatorFactory aggrFactory = aggrFactories.Length>1 ? new CompositeAggregatorFactory(aggrFactories) : aggrFactories[0];

			return new PivotData(cfg.Dimensions,aggrFactory,cfg.LazyTotals);
		}

		/// <summary>
		/// Keeps the order of cfgs, so entry i becomes measure index i. An unknown name throws, and
		/// no partial array is returned.
		/// </summary>
		IAggregatorFactory[] createAggregatorFactory(AggregatorFactoryConfiguration[] cfgs) {
			var aggrFactories = new IAggregatorFactory[cfgs.Length];
			for (int i=0;i<cfgs.Length;i++) {
				var aggrCfg = cfgs[i];
				AggregatorRegistration aggrReg;
				if (!namedRegs.TryGetValue(aggrCfg.Name, out aggrReg)) {
					throw new ArgumentException(String.Format(Resources.LazyStringTable.GetString27(), aggrCfg.Name));
				}
				aggrFactories[i] = aggrReg.Creator(aggrReg.AggregatorType, aggrCfg.Params);
			}
			return aggrFactories;
		}

		AggregatorFactoryConfiguration createAggregatorFactoryCfg(IAggregatorFactory fact) {
			var aggrFactCfg = new AggregatorFactoryConfiguration();
			AggregatorRegistration aggrReg;
			// Looks up by exact runtime type. An instance of a subclass of a registered factory
			// type is not found and throws.
			if (!typedRegs.TryGetValue(fact.GetType(), out aggrReg)) {
				throw new Exception(String.Format(Resources.LazyStringTable.GetString28(), fact.GetType()));
			}
			aggrFactCfg.Name = aggrReg.Name;
			aggrFactCfg.Params = aggrReg.ParamsGetter(fact);
			return aggrFactCfg;
		}

		public virtual PivotDataConfiguration GetConfiguration( IPivotData pvtData ) {
			var cfg = new PivotDataConfiguration();
			cfg.Dimensions = pvtData.Dimensions;
			// Any IPivotData that is not a PivotData is reported with LazyTotals set to true.
			cfg.LazyTotals = pvtData is PivotData ? ((PivotData)pvtData).LazyTotals : true;
			var aggrCfgs = new List<AggregatorFactoryConfiguration>();
			// A composite factory is unpacked one level, giving one aggregator config per inner
			// factory in its order.
			if (pvtData.AggregatorFactory is CompositeAggregatorFactory) {
				foreach (var factory in ((CompositeAggregatorFactory)pvtData.AggregatorFactory).Factories ) {
					aggrCfgs.Add( createAggregatorFactoryCfg(factory) );
				}
			} else {
				aggrCfgs.Add( createAggregatorFactoryCfg( pvtData.AggregatorFactory ) );
			}
			cfg.Aggregators = aggrCfgs.ToArray();
			return cfg;
		}

		internal class AggregatorRegistration {
			public string Name;
			public Type AggregatorType;
			public Func<Type, object[], IAggregatorFactory> Creator;
			public Func<IAggregatorFactory, object[]> ParamsGetter;
		}

	}
}
