/*
 * Holds the computable entities shown in a WPF view, the selected ones and a count. Setting the
 * collection raises a change notice and recomputes the count. The delete command removes each
 * selected entity from the collection, starting from the last, then refreshes the count.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

using ZENVELOR.WPFControls.ViewModel;
using DrasaVan.DataAccessLayer.Framework;

namespace ZENVELOR.ViewModel
{
	public class ComputableEntityViewModel : ViewModelBase
	{
		public List<ComputableEntity> SelectedComputableEntities { get; set; } = new List<ComputableEntity>();
		public ComputableEntityViewModel()
		{

		}
		ObservableCollection<ComputableEntity> _ComputableEntities;
		public ObservableCollection<ComputableEntity> ComputableEntities
		{
			get
			{
				return _ComputableEntities;
			}
			set
			{
				_ComputableEntities = value;
				Changed(nameof(ComputableEntities));
				ComputableEntitiesChanged();
			}
		}


		int entitiesCount;
		public int EntitiesCount
		{
			get
			{
				return entitiesCount;
			}
			set
			{
				entitiesCount = value;
				Changed(nameof(EntitiesCount));
			}
		}


		public void ComputableEntitiesChanged()
		{
			// A null collection counts as 0.
			EntitiesCount = ComputableEntities == null ? 0 : ComputableEntities.Count;
		}

		public CommandHandler DeleteSelectedEntitiesCommand
		{
			get
			{
				// Each read creates a new handler bound to DeleteSelectedEntities.
				return new CommandHandler(DeleteSelectedEntities);
			}
		}
		void DeleteSelectedEntities()
		{
			if (SelectedComputableEntities == null)
				return;
			try
			{
				// Walks from the end of the selection; only the displayed collection is changed,
				// not the selection list.
				for (int i = SelectedComputableEntities.Count - 1; i >= 0; i--)
				{
					ComputableEntity ce = SelectedComputableEntities[i];
					ComputableEntities.Remove(ce);
				}
				ComputableEntitiesChanged();
			}
			catch (Exception)
			{
			}
		}
	}
}
