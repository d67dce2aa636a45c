/*
 * Declares what the roster editor screen must offer its presenter: attaching and detaching it,
 * taking sites, employees, areas, departments, a navigation date and roster details, filtering
 * rows, and wrapping bulk reloads between BeginUpdate and EndUpdate.
 */
using System;
using System.Collections.Generic;
using Workforce.LorlaTor.Core;
using Workforce.Views.Presenters;

namespace Workforce.Views.Interfaces
{
	public interface IRosterEditorEmployeeView : IDisposable
	{
		void InitView(DateTime weekEnding);

		void Display();
		void BeginUpdate();
		void EndUpdate();

		void Filter();

		void AttachPresenter(RosterEditorEmployeePresenter presenter);
		void RemovePresenter();

		void SetSites(IEnumerable<Area> sites, Area currentSite);
		void SetEmployees(IEnumerable<Employee> employees);
		void ReSetEmployeesDropdown(IEnumerable<Employee> employees);
		void SetAreas(IEnumerable<Area> areas);
		void SetNavigationDate(DateTime date);

		void ResetEmployee(Employee employee);
		void AddDetail(RosterDetail rosterDetail);
		void SetDepartments(IEnumerable<Area> departments);

		void Dispose();
	}
}
