/*
 * Forwards visa editing to an IVisaEditorItemView: Edit returns the view's result, Visa reads back
 * the edited visa, and Dispose disposes the view.
 */
using System;

using Workforce.LorlaTor.Core;
using Workforce.Views.Interfaces;

namespace Workforce.Views.Presenters
{
	public class VisaEditorItemPresenter : IDisposable
	{
		private IVisaEditorItemView mView = null;

		public VisaEditorItemPresenter(IVisaEditorItemView view)
		{
			mView = view;
		}

		public bool Edit(EmployeeVisa visa)
		{
			return mView.Edit(visa);
		}

		public EmployeeVisa Visa
		{
			get { return mView.Visa; }
		}


		public void Dispose()
		{
			mView.Dispose();
		}
	}
}
