/*
 * Passes each call on to a LonRepository that it builds from the given DBSettings. Each handler
 * owns its own repository, so the info rows are read once per handler. GetDbInfoValue adds a
 * lookup of one info value by its label.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Lon.Models;

namespace Lon;

public class LonHandler : ILonHandler
{
    private readonly ILonRepository _repository;

    public LonHandler(DBSettings dbSettings)
    {
        _repository = new LonRepository(dbSettings);
    }

    public Company GetCompany()
    {
        return _repository.GetCompany();
    }

    public async Task<string> GetJsonForTable(string tableName)
    {
        return await _repository.GetDataAsJson(tableName);
    }

    public string[] GetAllTableNames()
    {
        return _repository.GetAllTableNames();
    }

    public string GetDbInfoValue(string label)
    {
        // Uses the first row whose Label equals the argument, with ordinal and case-sensitive
        // string equality; with no match the method returns null.
        var dbInfo = _repository.GetDbInfoRows().FirstOrDefault(info => info.Label == label);
        return dbInfo?.Value;
    }

    public List<SPCS_Lön_DBInfo> GetDbInfos()
    {
        return _repository.GetDbInfoRows();
    }
}
