namespace Simplex.Common.Interfaces.Enums
{
	/// <summary>
	/// Используется для разметки свойств форм
	/// </summary>
	public enum EditOptions
	{
		/// <summary>
		/// The member order fixes the underlying integer values, so inserting a member shifts every
		/// later value.
		/// </summary>
		Editable, //!< обычные текстовые поля, для лукап таблицы надо выбирать компоновку из DuoLookupTableLayout.
		Combobox,
		ComboboxWithEdit,
		Formula,
		DependentFormula,
		DependentFormulaCombobox,
		DependentCombobox,
		LookUpTable
	}
}
