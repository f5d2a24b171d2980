/*
 * A plain property bag that GetCompany fills from the CompanySettings table through GetList, with
 * one property for each value read. It holds no logic and does no checks, so any rules about
 * allowed values come from the data it is given. Value-type properties such as int, bool and
 * DateTime always hold a value, while the nullable decimal properties can stay empty.
 */
using System;

namespace Lon.Models;

public class Company
{
    /// <summary>
    /// As a plain int, the id is 0 in any instance built without a value.
    /// </summary>
    public int CompanySettingsId { get; set; }
    public string CompanyName { get; set; }
    public string OrgNo { get; set; }
    public string Address1 { get; set; }
    public string VisitingAddress { get; set; }
    public string ZipCode { get; set; }
    public string City { get; set; }
    public string Phone { get; set; }
    public string Phone2 { get; set; }
    public string Fax { get; set; }
    public string Email { get; set; }
    public string HomePage { get; set; }
    public string ContactName { get; set; }
    public string ForaInsuranceNo { get; set; }
    /// <summary>
    /// ContractTime is a non-nullable decimal, unlike the nullable decimals further down.
    /// </summary>
    public decimal ContractTime { get; set; }
    public bool SpecifyOutlayVAT { get; set; }
    public bool SpecialAssistance { get; set; }
    public int RoundOfMethod { get; set; }
    public bool UsesBookResultUnit { get; set; }
    public bool UsesBookProject { get; set; }
    /// <summary>
    /// These eight period values are plain ints for each combination of month or hour pay and
    /// worker or salaried employee; nothing here limits their range.
    /// </summary>
    public int PeriodOfSalaryMonth_Worker { get; set; }
    public int PeriodOfSalaryMonth_SalariedEmployee { get; set; }
    public int PeriodOfSalaryHour_Worker { get; set; }
    public int PeriodOfSalaryHour_SalariedEmployee { get; set; }
    public int PeriodOfDeviationMonth_Worker { get; set; }
    public int PeriodOfDeviationMonth_SalariedEmployee { get; set; }
    public int PeriodOfDeviationHour_Worker { get; set; }
    public int PeriodOfDeviationHour_SalariedEmployee { get; set; }
    /// <summary>
    /// These four are nullable, so a settings row can leave them unset without a default being made
    /// up for them.
    /// </summary>
    public decimal? ToDayInMonth_Worker { get; set; }
    public decimal? ToDayInMonthSalaryHour_Worker { get; set; }
    public decimal? ToDayInMonth_SalariedEmployee { get; set; }
    public decimal? ToDayInMonthSalaryHour_SalariedEmployee { get; set; }
    public bool SalChangeAffect { get; set; }
    public bool HolidayInAdvance { get; set; }
    public bool UseBookHolidayDebt { get; set; }
    /// <summary>
    /// Both percentages are nullable decimals, so they can stay unset even when UseBookHolidayDebt
    /// is true.
    /// </summary>
    public decimal? BookHolidayDebtPercentWorker { get; set; }
    public decimal? BookHolidayDebtPercentSalEmpl { get; set; }
    public bool IntermittentMethod { get; set; }
    /// <summary>
    /// The Bank_ properties hold payment file settings. The int values, such as the pay type, file
    /// type and format codes, are bare numbers, and no enum lists which values are allowed.
    /// </summary>
    public int Bank_SalPayType { get; set; }
    public string Bank_PlusGiroNo { get; set; }
    public string Bank_ClearingNo { get; set; }
    public string Bank_AccountNo { get; set; }
    public bool Bank_AddDateToFileName { get; set; }
    public int Bank_FileType { get; set; }
    public int Bank_BankgirotFormat { get; set; }
    public string Bank_BankgirotNo { get; set; }
    public string Bank_BankgirotCustomerNo { get; set; }
    public string Bank_BankgirotAccountNo { get; set; }
    /// <summary>
    /// The XML settings pair each organisation id string with a separate int type property.
    /// </summary>
    public int Bank_XML_RequestedExecutionDateType { get; set; }
    public string Bank_XML_InitgPtyOrganisationId { get; set; }
    public string Bank_XML_DebtorOrganisationId { get; set; }
    public int Bank_XML_InitgPtyOrganisationId_Type { get; set; }
    public int Bank_XML_DebtorOrganisationId_Type { get; set; }
    public string Bank_XML_BankgirotNo { get; set; }
    public string Bank_XML_BIC { get; set; }
    public string Bank_XML_AccountNo { get; set; }
    public bool Bank_XML_Creditor_UseCreditorAgent { get; set; }
    public bool Bank_XML_Creditor_CreditorAgent_ExclClrCheckSum { get; set; }
    public bool Bank_XML_Creditor_BankAccount_IncludeClr { get; set; }
    public bool Bank_XML_Creditor_BankAccount_ExclClrCheckSum { get; set; }
    public string Bank_XML_DNB_InitgPtyOrganisationId1 { get; set; }
    public string Bank_XML_DNB_InitgPtyOrganisationId2 { get; set; }
    public string Bank_XML_DNB_AccountNo { get; set; }
    public string Bank_SparbankAgreeNo { get; set; }
    public int Bank_NordeaFormat { get; set; }
    public string Bank_NordeaEmploymentNo { get; set; }
    public int Bank_NordeaComm { get; set; }
    public string Bank_NordeaBGNo { get; set; }
    public string Bank_Nordea_SignerId { get; set; }
    public int Bank_Nordea_AgreementType { get; set; }
    public string Bank_NordeaPlusGiro { get; set; }
    public string PlaceOfEmployment_Address { get; set; }
    public string PlaceOfEmployment_City { get; set; }
    /// <summary>
    /// CreateDate and ModDate are non-nullable DateTime values; DateTime is why System is imported.
    /// </summary>
    public DateTime CreateDate { get; set; }
    public DateTime ModDate { get; set; }
    /// <summary>
    /// ModBy is a plain int that defaults to 0.
    /// </summary>
    public int ModBy { get; set; }
}
