/*
 * Declares the view contract for mapping revenue forecast configs to sites. A
 * RevenueForecastSitePresenter attaches itself, supplies the hourly and daily config lists, adds
 * each site mapping with its selection state, and later reads back SelectedMapping.
 */
using System;
using System.Collections.Generic;
using Workforce.Views.Presenters;
using Workforce.LorlaTor.Core;

namespace Workforce.Views.Interfaces
{
    public interface IRevenueForecastSiteView : IDisposable
    {
        bool IsSolvevioIntegrated { get; set; }
        /// <summary>
        /// Get-only, so selection can only change through the view itself; the contract fixes no
        /// count or order, so the sequence may be empty.
        /// </summary>
        IEnumerable<RevenueForecastSiteMapping> SelectedMapping { get; }
        void SetHourlyForecastConfigList(IEnumerable<RevenueForecastHourlyConfig> configList);
        void SetDailyForecastConfigList(IEnumerable<RevenueForecastDailyConfig> configList);
        void AddSiteMapping(RevenueForecastSiteMapping mapping, bool isSelected);
        bool Display();
        void AttachPresenter(RevenueForecastSitePresenter presenter);
        void RemovePresenter();
    }
}
