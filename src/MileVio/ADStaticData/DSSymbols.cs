using System.Collections.Generic;


namespace MileVio.ADStaticData
{
    /// <summary>
    /// Supports the WizardPage control class used to create or modify a new ADStaticData instance.
    /// </summary>
    public sealed class DSSymbols
    {

        /// <summary>
        /// The list is stored by reference, not copied, so later changes by the caller show up
        /// here.
        /// </summary>
        List<string> m_symbols;
        WealthLab.BarDataScale m_dataScale;

        /// <summary>
        /// Holds the scale and symbol list chosen in the wizard page.
        /// </summary>
        public DSSymbols(WealthLab.BarDataScale dataScale, List<string> symbols)
	{
            m_dataScale = dataScale;
            m_symbols = symbols;
	}

        /// <summary>
        /// Used to initialize the WizardPage symbols list box control 
        /// when importing and modifying symbols.
        /// </summary>
        public List<string> Symbols
        {
            get
            {
                return m_symbols;
            }
            set
            {
                m_symbols = value;
            }
        }

        /// <summary>
        /// Used to initializse the WizardPage data scale combobox control
        /// when modifying the bar data scale.
        /// </summary>
        public WealthLab.BarDataScale DataScale
        {
            get
            {
                return m_dataScale;
            }
            set
            {
                m_dataScale = value;
            }
        }

    }
}
