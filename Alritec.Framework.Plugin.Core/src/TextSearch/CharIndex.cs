/*
 * Indexes each non-space character of every cell in a DataTable by row, column and offset. It then
 * ranks rows for a query by how many of its characters they contain and how close those sit within
 * one cell. The constructor builds the index once from the table as it is at that moment. Search
 * reads the index and copies matching rows into a new table with the same columns, best score
 * first.
 */
using Alritec.Framework.Plugin.Core;
using System;
using System.Collections.Generic;
using System.Data;
using System.Windows.Forms;
namespace TextSearch
{
   internal class CharIndex
   {
      private DataTable dt;

      /// <summary>
      /// One place a character occurs: the cell at Row and Column, and Offset within that cell's
      /// text; BuildIndex sets Weight to 0.1.
      /// </summary>
      public class CharOccurrence
      {
         public float Weight;
         public int Offset;
         public int Column;
         public int Row;
      }

      /// <summary>
      /// Per-row accumulator for Search: each indexed occurrence in that row of each query
      /// character, plus the resulting score.
      /// </summary>
      public class RowMatch
      {
         public int RowIndex;
         public List<CharOccurrence> Occurrences;
         public float Score;
         public RowMatch()
         {
            Occurrences = new List<CharOccurrence>();
         }
      }
      /// <summary>
      /// Maps a character to all its occurrences across the table, appended in row, then column,
      /// then offset order.
      /// </summary>
      private Dictionary<char, List<CharOccurrence>> m_HzCharSqlDict;

      //构造函数
      public CharIndex(DataTable dt)
      {
         this.m_HzCharSqlDict = new Dictionary<char, List<CharOccurrence>>();
         this.dt = dt;
         BuildIndex();
      }


      /// <summary>
      /// 初始化定位对应表
      /// </summary>
      public void BuildIndex()
      {
         // A null table leaves the index empty. Entries are only appended, so calling this again
         // adds each occurrence a second time.
         if (this.dt != null)
         {
            for (int i = 0; i < dt.Rows.Count; i++)
            {
               for (int j = 0; j < dt.Columns.Count; j++)
               {
                  string sqlString = dt.Rows[i][j].ToString();
                  // DBNull cells convert to an empty string and add nothing. Only the plain space
                  // is skipped, so tabs are indexed, and matching is case-sensitive.
                  for (int k = 0; k < sqlString.Length; k++)
                  {
                     char c = sqlString[k];
                     if (c != ' ')
                     {
                        CharOccurrence hanZiSql = new CharOccurrence();
                        hanZiSql.Offset = k;
                        hanZiSql.Column = j;
                        hanZiSql.Row = i;
                        hanZiSql.Weight = 0.1f;
                        if (m_HzCharSqlDict.ContainsKey(c))
                        {
                           this.m_HzCharSqlDict[c].Add(hanZiSql);
                        }
                        else
                        {
                           List<CharOccurrence> sqls = new List<CharOccurrence>();
                           sqls.Add(hanZiSql);
                           m_HzCharSqlDict.Add(c, sqls);
                        }
                     }
                  }
               }
            }

         }
      }



      /// <summary>
      /// 根据汉字获取记录
      /// </summary>
      public DataTable Search(string qName)
      {
         // A null or empty query returns the original table object itself, not a copy.
         if (string.IsNullOrEmpty(qName))
         {
            return this.dt;
         }
         else
         {
            Dictionary<int, RowMatch> dic = new Dictionary<int, RowMatch>();
            for (int i = 0; i < qName.Length; i++)
            {
               char hC = qName[i];
               // Query characters are not deduplicated: "aa" adds each occurrence of 'a' twice,
               // which raises that row's score.
               if (hC != ' ' && this.m_HzCharSqlDict.ContainsKey(hC))
               {
                  foreach (CharOccurrence cInfo in m_HzCharSqlDict[hC])
                  {
                     if (dic.ContainsKey(cInfo.Row))
                     {
                        dic[cInfo.Row].Occurrences.Add(cInfo);
                     }
                     else
                     {
                        RowMatch recordTestInfo = new RowMatch();
                        recordTestInfo.RowIndex = cInfo.Row;
                        recordTestInfo.Score = 0f;
                        recordTestInfo.Occurrences.Add(cInfo);
                        dic.Add(cInfo.Row, recordTestInfo);
                     }

                  }
               }
            }
            List<RowMatch> SFList = new List<RowMatch>();
            foreach (KeyValuePair<int, RowMatch> item in dic)
            {
               RowMatch rti = item.Value;

               // Each occurrence adds 0.1. Each pair in the same cell, with j starting at i, adds
               // 0.7 to the power of their offset distance, so an occurrence paired with itself
               // adds 1. For query "ab" on cell "ab": a gives 0.1+1+0.7 and b gives 0.1+1, total
               // 2.9. With "a b" the 0.7 becomes 0.49, giving 2.69; with the two letters in
               // separate columns the total is 2.2.
               float score = 0;
               for (int i = 0; i < rti.Occurrences.Count; i++)
               {
                  score += rti.Occurrences[i].Weight;
                  for (int j = i; j < rti.Occurrences.Count; j++)
                  {
                     CharOccurrence iId = rti.Occurrences[i];
                     CharOccurrence jId = rti.Occurrences[j];
                     if (iId.Row == jId.Row && iId.Column == jId.Column)
                     {
                        score += (float)Math.Pow(0.7, Math.Abs(iId.Offset - jId.Offset));
                     }
                  }
               }
               rti.Score = score;
               // Insertion keeps SFList in descending score order: a row goes before the first
               // entry with a strictly lower score, so ties land after existing equal scores.
               if (SFList.Count != 0)
               {
                  bool add = true;
                  for (int i = 0; i < SFList.Count; i++)
                  {
                     if (SFList[i].Score < rti.Score)
                     {
                        SFList.Insert(i, rti);
                        add = false;
                        break;
                     }
                  }
                  if (add)
                  {
                     SFList.Add(rti);
                     continue;
                  }
                  continue;
               }
               SFList.Add(rti);
            }
            // With no table, a non-empty query yields a new table without columns.
            DataTable newDt = new DataTable();
            if (this.dt == null)
            {
               return newDt;
            }
            // Copy then Clear keeps the columns and drops the rows. Rows are imported by the index
            // stored at build time, so the table's rows must not have changed since.
            newDt = this.dt.Copy();
            newDt.Clear();
            foreach (RowMatch sf in SFList)
            {
               DataRow row = this.dt.Rows[sf.RowIndex];
               newDt.ImportRow(row);
            }
            return newDt;
         }
      }




   }
}
