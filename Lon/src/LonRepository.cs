/*
 * Adds company settings and info-row queries to BaseRepository, which takes the connection string
 * from DBSettings.
 */
using System.Collections.Generic;
using System.Linq;
using SelrazoClient.Data;
using Lon.Models;

namespace Lon;

public class LonRepository : BaseRepository,
    ILonRepository
{
    /// <summary>
    /// Stays null until the first GetDbInfoRows call; after that the same list instance is
    /// returned.
    /// </summary>
    private List<SPCS_Lön_DBInfo> dbInfoRows;

    public LonRepository(DBSettings dbSettings) : base(dbSettings.ConnectionString)
    {
    }

    public Company GetCompany()
    {
        // Single throws unless the query returns exactly one row.
        return GetList<Company>("SELECT * FROM CompanySettings").Single();
    }

    public List<SPCS_Lön_DBInfo> GetDbInfoRows()
    {
        if (dbInfoRows != null) return dbInfoRows;
        dbInfoRows = GetList<SPCS_Lön_DBInfo>("SELECT * FROM SPCS_Lön_DBInfo");
        return dbInfoRows;
    }
}
