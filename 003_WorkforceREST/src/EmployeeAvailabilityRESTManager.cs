/*
 * Implements IEmployeeAvailabilityManager over the Workforce REST API, sending RestSharp requests
 * through WorkforceApi. Create walks all seven DayOfWeek values and converts each day's
 * availability entries into EmployeeUnavailableRecord objects. It hands them to
 * SetDayAvailability, which sends one PUT per day, so a day with no entries still sends an empty
 * list. RetrieveList fetches DTOs and maps them with AutoMapper, and RetrieveAvailability wraps
 * that result in an EmployeeAvailability. Both Delete overloads throw NotSupportedException.
 */
using System;
using System.Collections.Generic;
using RestSharp;
using RENDALOR.Common.Extensions;
using Workforce.LorlaTor.Core;
using Workforce.LorlaTor.Services.Interfaces;
using Workforce.REST.DTO;
using AutoMapper;

namespace Workforce.REST
{
    public class EmployeeAvailabilityRESTManager : IEmployeeAvailabilityManager
    {
        public void Create(Guid employeeId, EmployeeAvailability availability)
        {
            // Casting 0 to 6 to DayOfWeek covers Sunday through Saturday, since DayOfWeek.Sunday
            // is 0.
            for (int d = 0; d < 7; d++)
            {
                List<EmployeeUnavailableRecord> availabilityRecords = new List<EmployeeUnavailableRecord>();

                var availabilityRecordList = availability.Availability((DayOfWeek)d);

                foreach (var e in availabilityRecordList)
                {
                    var rec = new EmployeeUnavailableRecord();
                    rec.StartTime = e.Start.DecodeTime();
                    rec.EndTime = e.End.DecodeTime();
                    rec.EmployeeId = employeeId;
                    rec.DayOfWeek = (DayOfWeek)d;

                    availabilityRecords.Add(rec);
                }

                SetDayAvailability(employeeId, (DayOfWeek)d, availabilityRecords);
            }
        }

        public void SetDayAvailability(Guid employeeId, DayOfWeek dayOfWeek, IEnumerable<EmployeeUnavailableRecord> list)
        {
            var request = new RestRequest();
            request.RequestFormat = DataFormat.Json;
            request.Method = Method.PUT;
            request.Resource = "employees/{employeeId}/unavailable_times/{dayOfWeek}";
            request.AddParameter("employeeId", employeeId, ParameterType.UrlSegment);
            // The day goes into the URL as its integer value, so DayOfWeek.Monday becomes 1,
            // giving employees/{employeeId}/unavailable_times/1.
            request.AddParameter("dayOfWeek", (int)dayOfWeek, ParameterType.UrlSegment);
            // The whole list becomes the JSON body, because RequestFormat was set to Json before
            // AddBody serializes it.
            request.AddBody(list);

            var api = new WorkforceApi();
            api.Execute(request);
        }

        public void Delete(Guid employeeId, DayOfWeek dayOfWeek)
        {
            throw new NotSupportedException();
        }

        public void Delete(Guid employeeId)
        {
            throw new NotSupportedException();
        }

        public EmployeeAvailability RetrieveAvailability(Guid employeeId)
        {
            return new EmployeeAvailability(RetrieveList(employeeId));
        }

        public IEnumerable<EmployeeUnavailableRecord> RetrieveList(Guid employeeId)
        {
            var request = new RestRequest();
            request.RequestFormat = DataFormat.Json;
            request.Resource = "employees/{employeeId}/unavailable_times";
            request.AddParameter("employeeId", employeeId, ParameterType.UrlSegment);

            var api = new WorkforceApi();
            var availabilityRecordsList = api.Execute<List<EmployeeUnavailableRecordDTO>>(request);
            // Reads fetch the records for all days in one GET, whereas writes go one day at a
            // time.
            return Mapper.Map<IEnumerable<EmployeeUnavailableRecord>>(availabilityRecordsList);
        }
    }
}
