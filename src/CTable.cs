/*
 * Reads two comma-separated integer tables once, in the constructor, into dictionaries keyed by
 * the first column; after that, only lookups touch them, and an unknown key gives null.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class Tableinfo_score
{
    public int iMaxStage;
    public int iPattern01;
    public int iPattern02;
    public int iPattern03;
    public int iPattern04;
    public int iPattern05;
}

public class TableInfo_pattern
{
    public int iPlayInstrument;
    public int iKeyNoteCnt;
    public int iConsealCnt;
}

/// <summary>
/// The grade and pattern tables, read from Resources/table_score and Resources/table_pattern:
/// comma-separated rows under a header line, the key in the first column.
/// </summary>
public class CTable
{
    private Dictionary<int, Tableinfo_score> kScore = new Dictionary<int, Tableinfo_score>();
    private Dictionary<int, TableInfo_pattern> kPattern = new Dictionary<int, TableInfo_pattern>();

    public CTable()
    {
        foreach ( int[] aRow in ReadTable( "table_score" ) )
        {
            // Columns map by position, so the row 3,10,1,2,3,4,5 gives grade 3 a max stage of 10
            // and patterns 1 to 5; a repeated key keeps the last row.
            kScore[aRow[0]] = new Tableinfo_score { iMaxStage = aRow[1], iPattern01 = aRow[2], iPattern02 = aRow[3],
                iPattern03 = aRow[4], iPattern04 = aRow[5], iPattern05 = aRow[6] };
        }
        foreach ( int[] aRow in ReadTable( "table_pattern" ) )
        {
            kPattern[aRow[0]] = new TableInfo_pattern { iPlayInstrument = aRow[1], iKeyNoteCnt = aRow[2], iConsealCnt = aRow[3] };
        }
    }

    static IEnumerable<int[]> ReadTable( string _name )
    {
        string[] aLines = Resources.Load<TextAsset>( _name ).text.Split( '\n' );
        // A cell that is not an integer throws FormatException, and a short row throws when the
        // constructor indexes it; int.Parse accepts a trailing carriage return.
        return aLines.Skip( 1 ).Where( s => s.Trim() != "" ).Select( s => s.Split( ',' ).Select( int.Parse ).ToArray() );
    }

    public Tableinfo_score GetTableInfo_score( int _grade )
    {
        return kScore.GetValueOrDefault( _grade );
    }

    public TableInfo_pattern GetTableInfo_pattern( int _id )
    {
        return kPattern.GetValueOrDefault( _id );
    }
}
