using System;
using System.Collections.Generic;
using track.application.Dtos.Reports;
using track.application.ReportViewModel;
using track.application.ViewModels;
using track.domain.Entities;

namespace track.application.Interfaces;

public interface IReportRepository
{
    List<ReportAccessMovementsDto> GetReportAccessMovementsListDto(List<Guid> idEmployeesList, DateTime startDate, DateTime endDate);
    List<ReportAccessEmployeeMovementsDto> GetReportAccessEmployeeMovementsListDto(List<Guid> idEmployeesList, DateTime startDate, DateTime endDate);
    List<ReportAccessVisitorsMovementsDto> GetReportAccessVisitorsMovementsListDto(List<Guid> idVisitorsList, DateTime startDate, DateTime endDate);
    List<ReportAccessDeviceMovementsDto> GetReportAccessDeviceMovementsListDto(List<Guid> idDeviceList, DateTime startDate, DateTime endDate);
    List<ReportAccessDeviceHourDto> GetReportAccessDeviceHourListDto(List<Guid> idDeviceList, DateTime startDate, DateTime endDate, int filterOption);
    List<ReportAccessEmployeeMovementsDto> GetReportAccessEmployeeMovementsListDto(List<Guid> idEmployeesList, DateTime startDate, DateTime endDate, List<Guid> idDeviceList);
    List<ReportAccessEvacuationDto> GetReportAccessEvacuationListDto(List<Guid> idEmployeesList, DateTime startDate, DateTime endDate, List<Guid> idDeviceList, bool includeVisitors = false);
    List<DashboardCountPeopleDto> GetDashboardCountPeopleListDto(DateTime startDate, DateTime endDate, Guid? idDevices, List<Guid> idAccessZones);
    List<ReportAccessZonesCapacityDto> GetReportAccessZonesCapacityListDto(List<Guid> idAccessZones, DateTime startDate, DateTime endDate);
    List<ReportCountPeopleDto> GetReportCountPeopleListDto(List<Guid> listIdDevices, DateTime startDate, DateTime endDate, int type);
    List<ReportCountPeopleDto> GetReportCountPeopleByDayListDto(List<Guid> listIdDevices, DateTime startDate, DateTime endDate, int type);
    List<EmployeeSalaryReportViewModel> GetEmployeeSalaryReportViewModelList(List<Guid> idEmployeesList, DateTime date);
    List<EmployeesContractsReportViewModel> GetEmployeesContractsReportViewModelList(List<Guid> idEmployeesList, DateTime date);
    List<EmployeesCustomExportReportViewModel> GetEmployeesCustomExport(List<Guid> idEmployeesList);
    List<EmployeesDataChangedHistoricReportViewModel> GetEmployeesDataChanged(bool approved, bool deleted, string order);
    List<EmployeesSuperiorReportViewModel> GetEmployeesSuperiorReportViewModelList(List<Guid> idEmployeesList, bool hasSuperior);
    List<EmployeesSubordinateReportViewModel> GetEmployeesSubordinateReportViewModelList(List<Guid> idEmployeesList);
    List<RegisterEmployeesReportViewModel> GetRegisterEmployeesReport(List<Guid> idEmployeesList);
    List<TrainingReportViewModel> GetTrainingAccumulatedByYear(List<Guid> idEmployeesList, int year);
    List<ScaleReportViewModel> GetScaleReportViewModelList(List<Guid> idEmployeesList, DateTime startDate, DateTime endDate);
    List<ScheduleChangesReportViewModel> GetScheduleChangesReportViewModelList(List<Guid> idEmployeesList, DateTime startDate, DateTime endDate);
    List<TaskManagementMovementReportViewModel> GetTaskManagementMovementReportViewModelList(List<Guid> idEmployeesList, DateTime startDate, DateTime endDate);
    List<AccessScheduleConsultDto> GetAccessScheduleConsultListDto(int option);
    StatisticDto GetStatisticListDtoByDate(DateTime date);
    List<TotalDistinctEntriesByZonesViewModel> GetTotalDistinctEntriesByZones(DateTime startDate, DateTime endDate);
    List<TotalDistinctEntriesByDevicesViewModel> GetTotalDistinctEntriesByDevices(DateTime startDate, DateTime endDate);
    List<EmployeeChangeHistory> GetEmployeeChangeHistoryDto(List<Guid> idEmployeesList, DateTime startDate, DateTime endDate);
    List<WarningDocumentEmployeeReportViewModel> GetWarningsDocumentsEmployeesByWarnings(List<Guid> idWarningsList, List<Guid> idEmployeesList, DateTime startDate, DateTime endDate);
    List<TrackingRequestConsultViewModel> GetTrackingRequestConsultViewModelList(List<Guid> idEmployeesList, DateTime startDate, DateTime endDate, bool searchByOccurenceDate);
}
