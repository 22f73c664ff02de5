/*
 * Reads a three-level chart of accounts (AccKolTitle, AccMoeenTitle under a Kol code,
 * AccTafziliTitle under a Kol and Moeen pair) for the request's company and finance year. It
 * returns the data either as a Kendo tree filtered by description text or as one flat view-model
 * list per level. Each public method first passes the request's group identity, company and
 * session to c2db.CheckRequest and stops with null when that yields zero or less. It then builds a
 * SQL string with request values spliced in through EscapeSqlLiteral, runs it through
 * c2db.ExecuteReaderSqlStr and maps the rows. An empty result, a table flagged with errors, a
 * caught mapping exception and a rejected request all give the caller the same null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using System.ServiceModel.Activation;
using AccAllService.Models;

namespace AccAllService
{
    public partial class AccCoding : IAccCoding
    {
        /// <summary>
        /// Doubles every single quote so that a value spliced between N'...' quotes stays one
        /// string literal; for example ab'c becomes ab''c. Null passes through as null, and
        /// concatenating null into the SQL text adds nothing, which leaves an empty literal.
        /// </summary>
        private static string EscapeSqlLiteral(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }

        #region tree

        /// <summary>
        /// Finds Kol, Moeen and Tafzili titles whose description contains bCCAM.CurrentRowNo and
        /// builds a tree of Kol nodes with Moeen children and Tafzili grandchildren. A match found
        /// only at a lower level still yields its ancestors, because every UNION branch also
        /// carries the parent codes and descriptions.
        /// </summary>
        public List<Kendo.Mvc.UI.TreeViewItemModel> filterTreeeViewInAllDb(CurrentCustomerActivityModel bCCAM)
        {
            string userCode;
            var hId = c2db.CheckRequest(bCCAM.CurrentGroupIdentity, bCCAM.CurrentCompanyId, bCCAM.CurrentSessionStr,
                out userCode);
            if (hId <= 0)
                return null;
            // nC is placed between % signs in each LIKE. An empty value matches every title, and %
            // or _ inside it still act as wildcards because only quotes are escaped.
            string nC = bCCAM.CurrentRowNo;
            string sqlTxt = "";
            // Kol-level branch. It fills the Moeen and Tafzili columns with NULL so that all three
            // branches return the same seven columns, which UNION requires. The NULL Moeen code is
            // later what marks a row as Kol-only.
            sqlTxt = sqlTxt +
                     " SELECT AccKolTitle.KT_Code AS FK_KolTitle, AccKolTitle.KT_Description, NULL AS FK_MoeenTitle, NULL AS MT_Description, NULL AS TT_Code, NULL AS TT_Description, AccGroup.G_Description ";
            sqlTxt = sqlTxt + "      FROM            AccKolTitle INNER JOIN ";
            // The company comparison is evaluated under the named collation. HAVING here filters
            // on grouped columns, so it acts like a WHERE after GROUP BY has collapsed duplicate
            // join rows.
            sqlTxt = sqlTxt +
                     "         AccGroup ON AccKolTitle.FK_Company = AccGroup.FK_Company COLLATE SQL_Latin1_General_CP1_CI_AS AND AccKolTitle.FK_Group = AccGroup.G_Code ";
            sqlTxt = sqlTxt +
                     "     GROUP BY AccKolTitle.FK_Company, AccKolTitle.FK_FinanceYear, AccKolTitle.KT_Code, AccKolTitle.KT_Description, AccGroup.G_Description ";
            sqlTxt = sqlTxt + "     HAVING(AccKolTitle.FK_FinanceYear = N'" + EscapeSqlLiteral(bCCAM.CurrentFinanceYear) +
                     "') AND(AccKolTitle.FK_Company = N'" + EscapeSqlLiteral(bCCAM.CurrentCompanyId) +
                     "') AND (AccKolTitle.KT_Description LIKE N'%" + EscapeSqlLiteral(nC) + "%') ";
            // UNION also drops rows that are identical across branches, so each code combination
            // appears at most once per branch result.
            sqlTxt = sqlTxt + " Union ";
            // Moeen-level branch. It joins up to AccKolTitle on code, finance year and company so
            // that each row also carries its parent Kol description and group description.
            sqlTxt = sqlTxt +
                     " SELECT        AccMoeenTitle.FK_KolTitle, AccKolTitle.KT_Description, AccMoeenTitle.MT_Code AS FK_MoeenTitle, AccMoeenTitle.MT_Description, NULL AS TT_Code, NULL AS TT_Description, AccGroup.G_Description ";
            sqlTxt = sqlTxt + "     FROM            AccMoeenTitle INNER JOIN ";
            sqlTxt = sqlTxt +
                     "         AccKolTitle ON AccMoeenTitle.FK_KolTitle = AccKolTitle.KT_Code AND AccMoeenTitle.FK_FinanceYear = AccKolTitle.FK_FinanceYear AND AccMoeenTitle.FK_Company = AccKolTitle.FK_Company INNER JOIN ";
            sqlTxt = sqlTxt +
                     "         AccGroup ON AccKolTitle.FK_Group = AccGroup.G_Code AND AccKolTitle.FK_Company = AccGroup.FK_Company COLLATE SQL_Latin1_General_CP1_CI_AS ";
            sqlTxt = sqlTxt +
                     "     GROUP BY AccMoeenTitle.FK_Company, AccMoeenTitle.FK_FinanceYear, AccMoeenTitle.MT_Code, AccMoeenTitle.MT_Description, AccMoeenTitle.FK_KolTitle, AccKolTitle.KT_Description, AccGroup.G_Description ";
            sqlTxt = sqlTxt + "     HAVING(AccMoeenTitle.FK_FinanceYear = N'" + EscapeSqlLiteral(bCCAM.CurrentFinanceYear) +
                     "') AND(AccMoeenTitle.FK_Company = N'" + EscapeSqlLiteral(bCCAM.CurrentCompanyId) +
                     "') AND(AccMoeenTitle.MT_Description LIKE N'%" + EscapeSqlLiteral(nC) + "%') ";
            sqlTxt = sqlTxt + " Union ";
            // Tafzili-level branch. It joins through AccMoeenTitle and AccKolTitle so that each
            // match carries both parent codes and descriptions.
            sqlTxt = sqlTxt +
                     " SELECT        AccTafziliTitle.FK_KolTitle, AccKolTitle.KT_Description, AccTafziliTitle.FK_MoeenTitle, AccMoeenTitle.MT_Description, AccTafziliTitle.TT_Code, AccTafziliTitle.TT_Description, AccGroup.G_Description ";
            sqlTxt = sqlTxt + "     FROM            AccTafziliTitle INNER JOIN ";
            sqlTxt = sqlTxt +
                     "         AccMoeenTitle ON AccTafziliTitle.FK_KolTitle = AccMoeenTitle.FK_KolTitle AND AccTafziliTitle.FK_MoeenTitle = AccMoeenTitle.MT_Code AND AccTafziliTitle.FK_FinanceYear = AccMoeenTitle.FK_FinanceYear AND ";
            sqlTxt = sqlTxt + "         AccTafziliTitle.FK_Company = AccMoeenTitle.FK_Company INNER JOIN ";
            sqlTxt = sqlTxt +
                     "         AccKolTitle ON AccMoeenTitle.FK_KolTitle = AccKolTitle.KT_Code AND AccMoeenTitle.FK_FinanceYear = AccKolTitle.FK_FinanceYear AND AccMoeenTitle.FK_Company = AccKolTitle.FK_Company INNER JOIN ";
            sqlTxt = sqlTxt +
                     "         AccGroup ON AccKolTitle.FK_Group = AccGroup.G_Code AND AccKolTitle.FK_Company = AccGroup.FK_Company COLLATE SQL_Latin1_General_CP1_CI_AS ";
            sqlTxt = sqlTxt +
                     "     GROUP BY AccTafziliTitle.FK_Company, AccTafziliTitle.FK_FinanceYear, AccTafziliTitle.FK_KolTitle, AccTafziliTitle.FK_MoeenTitle, AccTafziliTitle.TT_Code, AccTafziliTitle.TT_Description, AccKolTitle.KT_Description,  ";
            sqlTxt = sqlTxt +
                     "         AccMoeenTitle.MT_Description, AccGroup.G_Description ";
            sqlTxt = sqlTxt + "     HAVING(AccTafziliTitle.FK_FinanceYear = N'" + EscapeSqlLiteral(bCCAM.CurrentFinanceYear) +
                     "') AND(AccTafziliTitle.FK_Company = N'" + EscapeSqlLiteral(bCCAM.CurrentCompanyId) +
                     "') AND(AccTafziliTitle.TT_Description LIKE N'%" + EscapeSqlLiteral(nC) + "%') ";
            // The tree builder depends on this order: rows of one Kol code are adjacent, and
            // within them rows of one Moeen code are adjacent. That adjacency is what lets a
            // single "last code" comparison in the loops below drop duplicates.
            sqlTxt = sqlTxt + " ORDER BY FK_KolTitle,FK_MoeenTitle, TT_Code ";

            System.Data.DataTable dTable = c2db.ExecuteReaderSqlStr(sqlTxt);
            // When nothing matches, the method returns null rather than an empty list.
            if (dTable.Rows.Count <= 0 || dTable.HasErrors)
            {
                dTable.Dispose();
                return null;
            }
            // a1, a2 and a3 hold the last Kol, Moeen and Tafzili codes emitted. A node is created
            // only when the current code differs from the previous one.
            string a1 = "";
            string a2 = "";
            string a3 = "";
            List<Kendo.Mvc.UI.TreeViewItemModel> ls = new List<Kendo.Mvc.UI.TreeViewItemModel>();
            try
            {
                foreach (System.Data.DataRow row in dTable.Rows)
                {
                    // With rows sorted as K1/null, K1/M1, K1/M1/T1, K2/M3, only the first K1 row
                    // and the K2 row create Kol nodes. A Kol whose own description did not match
                    // still gets a node from its first Moeen or Tafzili row.
                    if (a1 != row["FK_KolTitle"].ToString().Trim())
                    {
                        a1 = row["FK_KolTitle"].ToString().Trim();
                        Kendo.Mvc.UI.TreeViewItemModel mTree = new Kendo.Mvc.UI.TreeViewItemModel();
                        mTree.Id = row["FK_KolTitle"].ToString().Trim();

                        // A NULL group description gives plain "code - description" text.
                        if (row.ItemArray[row.Table.Columns["G_Description"].Ordinal].Equals(DBNull.Value))
                        {
                            mTree.Text = row["FK_KolTitle"].ToString().Trim() + " - " +
                                         row["KT_Description"].ToString().Trim();

                        }
                        else
                        {
                            // When the group description equals this literal, the group part is
                            // left out. Otherwise a label and the group description are appended
                            // after the Kol text.
                            if (row["G_Description"].ToString().Trim() == "ندارد")
                                mTree.Text = row["FK_KolTitle"].ToString().Trim() + " - " +
                                             row["KT_Description"].ToString().Trim();
                            else
                                mTree.Text = row["FK_KolTitle"].ToString().Trim() + " - " +
                                             row["KT_Description"].ToString().Trim() + " , شرح گروه : " +
                                            row["G_Description"].ToString().Trim();

                        }


                        // The Moeen and Tafzili trackers are reset for every new Kol node so that
                        // codes repeated under a different Kol are not skipped.
                        a3 = "";
                        a2 = "";
                        // All rows are scanned again for each Kol node. Rows with a NULL Moeen
                        // code are Kol-only matches and are ignored at this level.
                        foreach (System.Data.DataRow row2 in dTable.Rows)
                        {
                            if (!row2.ItemArray[row2.Table.Columns["FK_MoeenTitle"].Ordinal].Equals(DBNull.Value) &&
                                row2["FK_KolTitle"].ToString().Trim() == row["FK_KolTitle"].ToString().Trim())
                            {
                                if (a2 != row2["FK_MoeenTitle"].ToString().Trim())
                                {
                                    a2 = row2["FK_MoeenTitle"].ToString().Trim();
                                    Kendo.Mvc.UI.TreeViewItemModel mTree2m = new Kendo.Mvc.UI.TreeViewItemModel();
                                    // Node ids concatenate the codes without a separator; for
                                    // example, Kol "1" and Moeen "01" give "101", and Tafzili
                                    // "001" under them gives "101001".
                                    mTree2m.Id = row["FK_KolTitle"].ToString().Trim() +
                                                 row2["FK_MoeenTitle"].ToString().Trim();
                                    mTree2m.Text = row2["FK_MoeenTitle"].ToString().Trim() + " - " +
                                                   row2["MT_Description"].ToString().Trim();

                                    // The table is rescanned for Tafzili rows with the same Kol
                                    // and Moeen codes. a3 is cleared first so that each Moeen node
                                    // gathers its own children.
                                    a3 = "";
                                    foreach (System.Data.DataRow row3t in dTable.Rows)
                                    {
                                        if (!row3t.ItemArray[row3t.Table.Columns["TT_Code"].Ordinal].Equals(DBNull.Value)
                                            && row3t["FK_KolTitle"].ToString().Trim() ==
                                            row["FK_KolTitle"].ToString().Trim()
                                            && row3t["FK_MoeenTitle"].ToString().Trim() ==
                                            row2["FK_MoeenTitle"].ToString().Trim())
                                        {
                                            if (a3 != row3t["TT_Code"].ToString().Trim())
                                            {
                                                a3 = row3t["TT_Code"].ToString().Trim();
                                                Kendo.Mvc.UI.TreeViewItemModel mTree3T = new Kendo.Mvc.UI.TreeViewItemModel();
                                                mTree3T.Id = row["FK_KolTitle"].ToString().Trim() +
                                                             row2["FK_MoeenTitle"].ToString().Trim() +
                                                             row3t["TT_Code"].ToString().Trim();
                                                mTree3T.Text = row3t["TT_Code"].ToString().Trim() + " - " +
                                                               row3t["TT_Description"].ToString().Trim();
                                                // HasChildren is set only when at least one Tafzili
                                                // row was added. A Moeen node that matched by its
                                                // own description alone stays a leaf.
                                                mTree2m.Items.Add(mTree3T);
                                                mTree2m.HasChildren = true;
                                            }
                                        }

                                    }
                                    mTree.Items.Add(mTree2m);
                                    mTree.HasChildren = true;
                                }
                            }
                        }
                        // Each Kol node is added once, after its full subtree has been built.
                        ls.Add(mTree);
                    }
                }



            }
            catch (Exception )
            {
                // Any exception while building the tree discards the partial list and returns
                // null.
                dTable.Dispose();
                return null;
            }
            dTable.Dispose();
            return ls;
        }

        #endregion
        #region GetData

        /// <summary>
        /// Lists every Kol title of the caller's holder, company and finance year, along with its
        /// group description and the number of Moeen rows under it.
        /// </summary>
        public List<AccAllService.Models.Coding.AccKolTitleViewModel> ListKolTitel(CurrentCustomerActivityModel bCCAM)
        {
            string userCode;
            int hId = c2db.CheckRequest(bCCAM.CurrentGroupIdentity, bCCAM.CurrentCompanyId, bCCAM.CurrentSessionStr, out userCode);
            if (hId <= 0)
                return null;

            string sqlTxt = "";
            // COUNT over the left-joined AccMoeenTitle column ignores NULLs, so a Kol with no
            // Moeen rows reports 0 in hasChildren.
            sqlTxt += " SELECT AccKolTitle.KT_Code, AccKolTitle.KT_Description, AccKolTitle.FK_Group, AccKolTitle.KT_Type, AccGroup.G_Description, COUNT(AccMoeenTitle.FK_KolTitle) AS hasChildren ";
            sqlTxt += "     FROM HolderInfo INNER JOIN ";
            sqlTxt += "                              Company ON HolderInfo.ID_Holder = Company.ID_Holder INNER JOIN ";
            sqlTxt += "                              AccKolTitle ON Company.C_Code = AccKolTitle.FK_Company INNER JOIN ";
            sqlTxt += "                              FinanceYear ON AccKolTitle.FK_Company = FinanceYear.FK_Company AND AccKolTitle.FK_FinanceYear = FinanceYear.FY_Code AND Company.C_Code = FinanceYear.FK_Company LEFT OUTER JOIN ";
            sqlTxt += "                              AccMoeenTitle ON AccKolTitle.KT_Code = AccMoeenTitle.FK_KolTitle AND AccKolTitle.FK_FinanceYear = AccMoeenTitle.FK_FinanceYear AND AccKolTitle.FK_Company = AccMoeenTitle.FK_Company RIGHT OUTER JOIN ";
            // Because of the right outer join to AccGroup, a Kol title with no matching group row
            // is dropped. A group row with no Kol gets NULL holder, company and year values, and
            // the HAVING conditions exclude it.
            sqlTxt += "                              AccGroup ON AccKolTitle.FK_Company = AccGroup.FK_Company COLLATE SQL_Latin1_General_CP1_CI_AS AND AccKolTitle.FK_Group = AccGroup.G_Code ";
            sqlTxt += "     GROUP BY AccKolTitle.KT_Code, AccKolTitle.KT_Description, AccKolTitle.FK_Group, AccKolTitle.KT_Type, AccGroup.G_Description, HolderInfo.ID_Holder, Company.C_Code, FinanceYear.FY_Code ";
            // hId is an integer, so it is written into the SQL unquoted; the company and year
            // values go inside escaped N'' literals.
            sqlTxt += "     HAVING(HolderInfo.ID_Holder = " + hId.ToString() + ") AND(Company.C_Code = N'" + EscapeSqlLiteral(bCCAM.CurrentCompanyId) + "') AND(FinanceYear.FY_Code = N'" + EscapeSqlLiteral(bCCAM.CurrentFinanceYear) + "') ";
            sqlTxt += "     ORDER BY AccKolTitle.KT_Code, AccKolTitle.KT_Description ";

            System.Data.DataTable dTable = c2db.ExecuteReaderSqlStr(sqlTxt);
            // When no row survives the filters, the method returns null rather than an empty list.
            if (dTable.Rows.Count <= 0 || dTable.HasErrors)
            {
                dTable.Dispose();
                return null;
            }
            var ls = new List<AccAllService.Models.Coding.AccKolTitleViewModel>();
            try
            {
                foreach (System.Data.DataRow row in dTable.Rows)
                {
                    var m = new AccAllService.Models.Coding.AccKolTitleViewModel();
                    m.KT_Code = row["KT_Code"].ToString();
                    m.KT_Description = row["KT_Description"].ToString();
                    m.FK_Group = row["FK_Group"].ToString();
                    m.G_Description = row["G_Description"].ToString();
                    // An empty or NULL KT_Type maps to 0. A non-numeric value throws, which the
                    // catch turns into a null result.
                    m.KT_Type = string.IsNullOrEmpty(row["KT_Type"].ToString()) ? 0 : int.Parse(row["KT_Type"].ToString());
                    m.hasChildren = string.IsNullOrEmpty(row["hasChildren"].ToString()) ? 0 : int.Parse(row["hasChildren"].ToString());
                    ls.Add(m);
                }
            }
            catch (Exception)
            {
                dTable.Dispose();
                return null;
            }
            dTable.Dispose();
            return ls;
        }

        /// <summary>
        /// Lists Moeen titles for the caller's holder, company and finance year, optionally limited
        /// to one Kol code, each with its count of Tafzili rows.
        /// </summary>
        public List<AccAllService.Models.Coding.AccMoeenTitleViewModel> ListMoeenTitel(CurrentCustomerActivityModel bCCAM)
        {
            string userCode;
            int hId = c2db.CheckRequest(bCCAM.CurrentGroupIdentity, bCCAM.CurrentCompanyId, bCCAM.CurrentSessionStr, out userCode);
            if (hId <= 0)
                return null;
            // An empty KT_Code means no Kol filter. A null KT_Code is not equal to "", so it adds
            // a filter against an empty code literal; a null CodingConditionParameterItem throws
            // before the query runs.
            string f0 = bCCAM.CodingConditionParameterItem.KT_Code;

            string sqlTxt = "";
            sqlTxt += " ";
            // Counting AccTafziliTitle.Id over the left join gives 0 for a Moeen title with no
            // Tafzili rows.
            sqlTxt += " SELECT AccMoeenTitle.FK_KolTitle, AccMoeenTitle.MT_Code, AccMoeenTitle.MT_Description, AccMoeenTitle.MT_Type, COUNT(AccTafziliTitle.Id) AS hasChildren ";
            sqlTxt += "     FROM HolderInfo INNER JOIN ";
            sqlTxt += "                              Company ON HolderInfo.ID_Holder = Company.ID_Holder INNER JOIN ";
            sqlTxt += "                              AccKolTitle ON Company.C_Code = AccKolTitle.FK_Company INNER JOIN ";
            sqlTxt += "                              FinanceYear ON AccKolTitle.FK_Company = FinanceYear.FK_Company AND AccKolTitle.FK_FinanceYear = FinanceYear.FY_Code INNER JOIN ";
            sqlTxt += "                              AccMoeenTitle ON AccKolTitle.KT_Code = AccMoeenTitle.FK_KolTitle AND AccKolTitle.FK_FinanceYear = AccMoeenTitle.FK_FinanceYear AND AccKolTitle.FK_Company = AccMoeenTitle.FK_Company LEFT OUTER JOIN ";
            sqlTxt += "                              AccTafziliTitle ON AccMoeenTitle.FK_KolTitle = AccTafziliTitle.FK_KolTitle AND AccMoeenTitle.MT_Code = AccTafziliTitle.FK_MoeenTitle AND AccMoeenTitle.FK_FinanceYear = AccTafziliTitle.FK_FinanceYear AND ";
            sqlTxt += "                              AccMoeenTitle.FK_Company = AccTafziliTitle.FK_Company ";
            sqlTxt += "     GROUP BY AccMoeenTitle.FK_KolTitle, AccMoeenTitle.MT_Code, AccMoeenTitle.MT_Description, AccMoeenTitle.MT_Type, HolderInfo.ID_Holder, Company.C_Code, FinanceYear.FY_Code ";
            // The optional Kol filter is appended to HAVING, and FK_KolTitle is one of the grouped
            // columns it can test.
            sqlTxt += "     HAVING(HolderInfo.ID_Holder = " + hId.ToString() + ") AND(Company.C_Code = N'" + EscapeSqlLiteral(bCCAM.CurrentCompanyId) + "') AND(FinanceYear.FY_Code = N'" + EscapeSqlLiteral(bCCAM.CurrentFinanceYear) + "') " + (f0 == "" ? "" : " And(AccMoeenTitle.FK_KolTitle = N'" + EscapeSqlLiteral(f0) + "') ");
            sqlTxt += "     ORDER BY AccMoeenTitle.FK_KolTitle, AccMoeenTitle.MT_Code, AccMoeenTitle.MT_Description ";

            System.Data.DataTable dTable = c2db.ExecuteReaderSqlStr(sqlTxt);
            if (dTable.Rows.Count <= 0 || dTable.HasErrors)
            {
                dTable.Dispose();
                return null;
            }
            var ls = new List<AccAllService.Models.Coding.AccMoeenTitleViewModel>();
            // This loop has no try block, so a non-numeric MT_Type or hasChildren value raises its
            // exception to the caller instead of producing null.
            foreach (System.Data.DataRow row in dTable.Rows)
            {
                var m = new AccAllService.Models.Coding.AccMoeenTitleViewModel();
                m.FK_KolTitle = row["FK_KolTitle"].ToString();
                m.MT_Code = row["MT_Code"].ToString();
                m.MT_Description = row["MT_Description"].ToString();
                m.MT_Type = string.IsNullOrEmpty(row["MT_Type"].ToString()) ? 0 : int.Parse(row["MT_Type"].ToString());
                m.hasChildren = string.IsNullOrEmpty(row["hasChildren"].ToString()) ? 0 : int.Parse(row["hasChildren"].ToString());
                ls.Add(m);
            }
            dTable.Dispose();
            return ls;
        }

        /// <summary>
        /// Lists Tafzili titles for the caller's holder, company and finance year, optionally
        /// limited to one Kol code or to one Kol and Moeen pair.
        /// </summary>
        public List<AccAllService.Models.Coding.AccTafziliTitleViewModel> ListTafziliTitel(CurrentCustomerActivityModel bCCAM)
        {
            string userCode;
            int hId = c2db.CheckRequest(bCCAM.CurrentGroupIdentity, bCCAM.CurrentCompanyId, bCCAM.CurrentSessionStr, out userCode);
            if (hId <= 0)
                return null;
            // The Moeen filter f1 is used only when f0 is non-empty. A Moeen code sent without a
            // Kol code is ignored, and every Tafzili title for the year is returned.
            string f0 = bCCAM.CodingConditionParameterItem.KT_Code;
            string f1 = bCCAM.CodingConditionParameterItem.MT_Code;
            string sqlTxt = "";
            sqlTxt += "   ";
            sqlTxt += " SELECT AccTafziliTitle.FK_KolTitle, AccTafziliTitle.FK_MoeenTitle, AccTafziliTitle.TT_Code, AccTafziliTitle.TT_Description  ";
            sqlTxt += " FROM  HolderInfo INNER JOIN  ";
            sqlTxt += "       Company ON HolderInfo.ID_Holder = Company.ID_Holder INNER JOIN  ";
            sqlTxt += "       AccKolTitle ON Company.C_Code = AccKolTitle.FK_Company INNER JOIN  ";
            sqlTxt += "       FinanceYear ON AccKolTitle.FK_Company = FinanceYear.FK_Company AND AccKolTitle.FK_FinanceYear = FinanceYear.FY_Code INNER JOIN  ";
            sqlTxt += "       AccMoeenTitle ON AccKolTitle.KT_Code = AccMoeenTitle.FK_KolTitle AND AccKolTitle.FK_FinanceYear = AccMoeenTitle.FK_FinanceYear AND AccKolTitle.FK_Company = AccMoeenTitle.FK_Company INNER JOIN  ";
            sqlTxt += "       AccTafziliTitle ON AccMoeenTitle.FK_KolTitle = AccTafziliTitle.FK_KolTitle AND AccMoeenTitle.MT_Code = AccTafziliTitle.FK_MoeenTitle AND AccMoeenTitle.FK_FinanceYear = AccTafziliTitle.FK_FinanceYear AND  ";
            sqlTxt += "       AccMoeenTitle.FK_Company = AccTafziliTitle.FK_Company  ";
            // No grouping is used here, so the filters go in WHERE. The inner joins keep only
            // Tafzili rows whose Moeen and Kol parents exist for the same company and finance
            // year.
            sqlTxt += " WHERE (HolderInfo.ID_Holder = " + hId.ToString() + ") AND (Company.C_Code = N'" + EscapeSqlLiteral(bCCAM.CurrentCompanyId) + "') AND (FinanceYear.FY_Code = N'" + EscapeSqlLiteral(bCCAM.CurrentFinanceYear) + "')  " + (f0 == "" ? "" : (f1 == "" ? " And (AccTafziliTitle.FK_KolTitle=N'" + EscapeSqlLiteral(f0) + "')" : " And (AccTafziliTitle.FK_KolTitle=N'" + EscapeSqlLiteral(f0) + "') And (AccTafziliTitle.FK_MoeenTitle=N'" + EscapeSqlLiteral(f1) + "') "));
            sqlTxt += " ORDER BY AccTafziliTitle.FK_KolTitle, AccTafziliTitle.FK_MoeenTitle, AccTafziliTitle.TT_Code, AccTafziliTitle.TT_Description  ";

            System.Data.DataTable dTable = c2db.ExecuteReaderSqlStr(sqlTxt);
            if (dTable.Rows.Count <= 0 || dTable.HasErrors)
            {
                dTable.Dispose();
                return null;
            }
            var ls = new List<AccAllService.Models.Coding.AccTafziliTitleViewModel>();
            try
            {
                // All four fields are copied as strings without parsing. A DBNull value becomes an
                // empty string through ToString.
                foreach (System.Data.DataRow row in dTable.Rows)
                {
                    var m = new AccAllService.Models.Coding.AccTafziliTitleViewModel();
                    m.FK_KolTitle = row["FK_KolTitle"].ToString();
                    m.FK_MoeenTitle = row["FK_MoeenTitle"].ToString();
                    m.TT_Code = row["TT_Code"].ToString();
                    m.TT_Description = row["TT_Description"].ToString();
                    ls.Add(m);
                }
            }
            catch (Exception)
            {
                dTable.Dispose();
                return null;
            }
            // The table is disposed before the mapped list is returned; the list holds copied
            // strings, not DataRow references.
            dTable.Dispose();
            return ls;
        }

        #endregion
    }


}
