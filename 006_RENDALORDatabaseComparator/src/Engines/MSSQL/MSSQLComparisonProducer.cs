/*
 * Compares a desired table definition (newTable) with one read from a live SQL Server database
 * (oldTable) and builds an ordered list of SQL statements that bring the live table in line.
 * DoComparison scripts a full CREATE when the old table has no columns. Otherwise it runs the
 * column, primary key, index, unique, check, foreign key and extended property comparisons in that
 * fixed order, re-creates indexes and unique constraints left dropped, and can wrap the script in
 * trigger disable/enable statements. The column pass fills a shared work list that later passes
 * read, and the dropped-name collections keep each DROP from being emitted twice and drive the
 * final re-adds. Column changes and constraint or index additions are bracketed by before/after
 * event hooks whose returned SQL is appended.
 */
using RENDALOR.Database.Comparator.Core;
using RENDALOR.Database.Comparator.Interfaces;
using log4net;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace RENDALOR.Database.Comparator.Engines.MSSQL
{
  /// <summary>
  /// One instance carries state between calls. Clear resets the script, the work list and the
  /// dropped constraint and index names at the start of every DoComparison. m_markedForDeath,
  /// m_droppedColumns and m_alteredPrimaryKeys are not reset there and build up across calls on the
  /// same instance.
  /// </summary>
  public class MSSQLComparisonProducer : IDbComparisonProducer
  {
    private static readonly ILog log = LogManager.GetLogger(typeof(MSSQLComparisonProducer));

    /// <summary>
    /// Database name passed to DoComparison and exposed through DbName; it is also handed to the
    /// importer before any live lookups run.
    /// </summary>
    private string m_dbName;
    /// <summary>
    /// The script being built. AddSql appends to it and DisableTriggers inserts at the front.
    /// DoComparison returns this same list object, so a caller that keeps the result sees it
    /// emptied by the next Clear or DoComparison.
    /// </summary>
    private List<string> m_alterationSql = new List<string>();
    /// <summary>
    /// Columns the new table lists in its MarkedForDeath collection. Their removal is queued here
    /// instead of being scripted during comparison, and ProcessMarkedForDeath later drops them
    /// using each column's ParentTable.
    /// </summary>
    private DbColumnList m_markedForDeath;
    /// <summary>
    /// Columns whose add, update or remove touches the primary key, set aside by the first
    /// ProcessColumnModifications run (ignorePK true). A non-empty list forces
    /// ComparePrimaryConstraint to rebuild the key even when the key definitions match.
    /// </summary>
    private DbColumnList m_alteredPrimaryKeys;
    /// <summary>
    /// Used only on the creation path, for the CREATE TABLE, its indexes and its extended
    /// properties.
    /// </summary>
    private MSSQLTxtProducer m_producer;
    /// <summary>
    /// Produces the individual ADD, DROP and ALTER statements used on the change path.
    /// </summary>
    private MSSQLGenerator m_generator;
    /// <summary>
    /// Answers questions about the live database: foreign keys, column ids, indexes, constraints
    /// and row counts.
    /// </summary>
    private IDbTableImporter m_importer;
    /// <summary>
    /// Work list of Add, Update and Remove entries filled by CompareColumns. Each entry's Processed
    /// flag keeps a later ProcessColumnModifications call from scripting it again. HasAlteredColumn
    /// and DropLiveColumnIndexes also read this list.
    /// </summary>
    private ColumnWorkList m_columnsToModify;
    /// <summary>
    /// Names of constraints already scheduled for DROP, compared case-insensitively and by name
    /// alone, whatever the table. RemoveConstraint skips names already here, the Add* methods take
    /// names back out, and ReAddUKConstraints re-creates any unique constraint still listed.
    /// </summary>
    private Collection<string> m_droppedConstraints;
    /// <summary>
    /// Same scheme for indexes: RemoveIndex records a name, AddIndex removes it, and ReAddIndexes
    /// re-creates whatever remains.
    /// </summary>
    private Collection<string> m_droppedIndexes;
    /// <summary>
    /// Column names dropped by either RemoveColumn overload. CompareExtendedProperties scripts no
    /// property DROP for a column whose name is listed here.
    /// </summary>
    private Collection<string> m_droppedColumns;

    public MSSQLComparisonProducer(string connectionString)
    {
      log.Debug("MSSQLComparisonProducer constructor");
      this.m_dbName = string.Empty;
      this.m_markedForDeath = new DbColumnList();
      this.m_alteredPrimaryKeys = new DbColumnList();
      this.m_producer = new MSSQLTxtProducer();
      this.m_generator = new MSSQLGenerator();
      // A fresh importer on the given connection string; the other constructor replaces it right
      // after this runs.
      this.m_importer = new MSSQLTableImporter(connectionString);
      this.m_columnsToModify = new ColumnWorkList();
      this.m_alterationSql.Clear();
      this.m_droppedConstraints = new Collection<string>();
      this.m_droppedIndexes = new Collection<string>();
      this.m_droppedColumns = new Collection<string>();
    }

    //MSSQLComparisonProducer constructor - the live database is asked through the given importer
    public MSSQLComparisonProducer(IDbTableImporter importer) : this(string.Empty)
    {
      // Replaces the importer built by the chained constructor, so all live lookups go through the
      // supplied one. The generator, producer and collections still come from that constructor.
      this.m_importer = importer;
    }

    //MSSQLComparisonProducer.DoComparison - check all table metadata comparing new-to-old, write out-of-sync rows to m_alterationSql as ALTER Table  scripts
    public IEnumerable<string> DoComparison(DbTable newTable, DbTable oldTable)
    {
      // Uses an empty default database name for both this producer and the importer.
      return DoComparison(newTable, oldTable, string.Empty);
    }

    /// <summary>
    /// Returns the script for one table pair. State is reset first, then missing collations on the
    /// new columns are filled from the table so ColumnsMatch compares like with like.
    /// CompareColumns must run before the other passes because it fills the work list that the
    /// primary key, index and check passes read. The re-add steps must follow every pass that can
    /// drop an index or unique constraint.
    /// </summary>
    public IEnumerable<string> DoComparison(DbTable newTable, DbTable oldTable, string defaultDatabase)
    {
      // Set before Clear and before any live query, so the importer holds the name before the
      // lookups below.
      this.m_dbName = defaultDatabase;
      m_importer.DbName = defaultDatabase;
      Clear();
      SetCollation(newTable);
      // An old definition with no columns counts as a missing table (see TableExists), so the
      // whole table is scripted instead of compared.
      if (!TableExists(oldTable))
      {
        log.DebugFormat("{0} does not exist, creating table", oldTable);
        newTable.FireBeforeTableAddEvent(this);
        AddSql(m_producer.CreateTable(newTable));
        AddSql(m_producer.CreateIndexes(newTable));
        AddSql(m_producer.CreateExtendedProperties(newTable));
        AddSql(newTable.FireAfterTableAddEvent(this));
      }
      else
      {
        log.DebugFormat("{0} exists, checking table for changes", oldTable);
        // Each pass is wrapped so a failure is logged and rethrown as a plain Exception naming the
        // table and the stage. Only the inner message is carried over into the new exception.
        try
        {
          CompareColumns(newTable, oldTable);
        }
        catch (Exception ex)
        {
          log.Error(string.Format("Error loading column definitions ({0})", oldTable.TableName), ex);
          throw new Exception(string.Format("Error loading column definitions ({0}):  {1}", oldTable.TableName, ex.Message));
        }
        try
        {
          ComparePrimaryConstraint(newTable, oldTable);
        }
        catch (PrimaryKeyConversionException ex)
        {
          // PrimaryKeyConversionException from this pass is rethrown as that type rather than
          // wrapped. The same exception raised during CompareColumns reaches the handler above and
          // is wrapped there.
          log.Error(string.Format("Error loading PK constraints ({0})", oldTable.TableName), ex);
          throw ex;
        }
        catch (Exception ex)
        {
          log.Error(string.Format("Error loading PK constraints ({0})", oldTable.TableName), ex);
          throw new Exception(string.Format("Error loading PK constraints ({0}):  {1}", oldTable.TableName, ex.Message));
        }
        try
        {
          CompareIndexes(newTable, oldTable);
        }
        catch (Exception ex)
        {
          log.Error(string.Format("Error loading index definitions ({0})", oldTable.TableName), ex);
          throw new Exception(string.Format("Error loading index definitions ({0}):  {1}", oldTable.TableName, ex.Message));
        }
        try
        {
          CompareUniqueConstraints(newTable, oldTable);
        }
        catch (Exception ex)
        {
          log.Error(string.Format("Error loading UK constraints ({0})", oldTable.TableName), ex);
          throw new Exception(string.Format("Error loading UK constraints ({0}):  {1}", oldTable.TableName, ex.Message));
        }
        try
        {
          CompareCheckConstraints(newTable, oldTable);
        }
        catch (Exception ex)
        {
          log.Error(string.Format("Error loading CHK constraints ({0})", oldTable.TableName), ex);
          throw new Exception(string.Format("Error loading CHK constraints ({0}):  {1}", oldTable.TableName, ex.Message));
        }
        try
        {
          CompareReferentialConstraints(newTable, oldTable);
        }
        catch (Exception ex)
        {
          log.Error(string.Format("Error loading FK constraints ({0})", oldTable.TableName), ex);
          throw new Exception(string.Format("Error loading FK constraints ({0}):  {1}", oldTable.TableName, ex.Message));
        }
        try
        {
          CompareExtendedProperties(newTable, oldTable);
        }
        catch (Exception ex)
        {
          log.Error(string.Format("Error checking extended properties ({0})", oldTable.TableName), ex);
          throw new Exception(string.Format("Error checking extended properties ({0}):  {1}", oldTable.TableName, ex.Message));
        }
        // Indexes and unique constraints still on the dropped lists after all passes are added
        // back here, after every drop has been scripted.
        ReAddIndexes(newTable);
        ReAddUKConstraints(newTable);
        // Runs last, so the disable statement precedes, and the enable statement follows,
        // everything scripted for this table.
        DisableTriggers(newTable);
      }
      return this.m_alterationSql;
    }

    //MSSQLComparisonProducer.ComparePrimaryConstraint
    public int ComparePrimaryConstraint(DbTable newTable, DbTable oldTable)
    {
      int num = 0;
      // Only tables with the same name are compared; otherwise 0 is returned and nothing is
      // scripted.
      if (!newTable.TableName.Equals(oldTable.TableName, StringComparison.InvariantCultureIgnoreCase))
        return num;
      // When neither side has key columns there is nothing to rebuild.
      if (newTable.PrimaryKey.Columns.Count == 0 && oldTable.PrimaryKey.Columns.Count == 0)
        return num;
      // Rebuilds when the column pass deferred primary-key columns or the key definitions differ.
      // Foreign keys pointing at the old key and the key itself are dropped first. The deferred
      // column work then runs with ignorePK false so key columns can be changed, and only after
      // that is the new key added. Returns 1 when a key was added, else 0.
      if (this.m_alteredPrimaryKeys.Count != 0 || this.ConstraintsDiffer(newTable.PrimaryKey, oldTable.PrimaryKey))
      {
        PrepareRemovePK(newTable, oldTable);
        ProcessColumnModifications(newTable, oldTable, false);
        // A new key with no name or no columns is only dropped, not added back.
        if (!string.IsNullOrEmpty(newTable.PrimaryKey.ConstraintName) && newTable.PrimaryKey.Columns.Count != 0)
        {
          AddPrimaryConstraint(newTable);
          ++num;
        }
      }
      // The deferred entries were handled by the ProcessColumnModifications call above, so the
      // list is emptied here.
      this.m_alteredPrimaryKeys.Clear();
      return num;
    }

    //MSSQLComparisonProducer.CompareUniqueConstraints
    public int CompareUniqueConstraints(DbTable newTable, DbTable oldTable)
    {
      int num = 0;
      // Three passes matched by constraint name, case-insensitively. Old constraints missing from
      // the new table are dropped; new ones that have columns and no old counterpart are added;
      // constraints whose definition changed are dropped and re-added. The return value counts
      // every constraint touched.
      for (int index = 0; index < oldTable.UniqueConstraints.Count; ++index)
      {
        UniqueKeyConstraint constraint = oldTable.UniqueConstraints.ElementAt<UniqueKeyConstraint>(index);
        if (newTable.UniqueConstraints.FirstOrDefault<UniqueKeyConstraint>(o => o.ConstraintName.Equals(constraint.ConstraintName, StringComparison.InvariantCultureIgnoreCase)) == null)
        {
          ++num;
          this.RemoveConstraint(newTable.TableName, constraint.ConstraintName);
        }
      }
      for (int index = 0; index < newTable.UniqueConstraints.Count; ++index)
      {
        UniqueKeyConstraint constraint = newTable.UniqueConstraints.ElementAt<UniqueKeyConstraint>(index);
        // A new constraint with no columns is never added.
        if (constraint.Columns.Count != 0 && oldTable.UniqueConstraints.FirstOrDefault<UniqueKeyConstraint>(o => o.ConstraintName.Equals(constraint.ConstraintName, StringComparison.InvariantCultureIgnoreCase)) == null)
        {
          ++num;
          this.AddUniqueConstraint(newTable, constraint);
        }
      }
      for (int index1 = 0; index1 < newTable.UniqueConstraints.Count; ++index1)
      {
        UniqueKeyConstraint constraint = newTable.UniqueConstraints.ElementAt<UniqueKeyConstraint>(index1);
        UniqueKeyConstraint keyConstraint = oldTable.UniqueConstraints.FirstOrDefault<UniqueKeyConstraint>(o => o.ConstraintName.Equals(constraint.ConstraintName, StringComparison.InvariantCultureIgnoreCase));
        if (keyConstraint != null && this.ConstraintsDiffer(constraint, keyConstraint))
        {
          ++num;
          log.DebugFormat("Unique key constraint [{0}] has changed", constraint.ConstraintName);
          // Foreign keys on each constrained column are dropped first, because SQL Server will not
          // drop a unique constraint that a foreign key references.
          for (int index2 = 0; index2 < constraint.Columns.Count; ++index2)
            this.DropLiveReferentialConstraints(constraint.Columns.Column(index2).ColumnName, newTable.TableName);
          this.RemoveConstraint(newTable.TableName, constraint.ConstraintName);
          this.AddUniqueConstraint(newTable, constraint);
        }
      }
      return num;
    }

    //MSSQLComparisonProducer.CompareIndexes
    public int CompareIndexes(DbTable newTable, DbTable oldTable)
    {
      int num = 0;
      // Same three-pass scheme as the unique constraints, matched on index name: drop indexes
      // missing from the new table, add new ones that have columns, then handle those present on
      // both sides.
      for (int index = 0; index < oldTable.Indexes.Count; ++index)
      {
        DbIndex dbIndex = oldTable.Indexes.ElementAt<DbIndex>(index);
        if (newTable.Indexes.FirstOrDefault<DbIndex>(o => o.IndexName.Equals(dbIndex.IndexName, StringComparison.InvariantCultureIgnoreCase)) == null)
        {
          ++num;
          this.RemoveIndex(newTable.TableName, dbIndex.IndexName);
        }
      }
      for (int index = 0; index < newTable.Indexes.Count; ++index)
      {
        DbIndex dbIndex = newTable.Indexes.ElementAt<DbIndex>(index);
        if (dbIndex.Columns.Count != 0 && oldTable.Indexes.FirstOrDefault<DbIndex>(o => o.IndexName.Equals(dbIndex.IndexName, StringComparison.InvariantCultureIgnoreCase)) == null)
        {
          ++num;
          this.AddIndex(newTable, dbIndex);
        }
      }
      for (int index = 0; index < newTable.Indexes.Count; ++index)
      {
        DbIndex dbIndex = newTable.Indexes.ElementAt<DbIndex>(index);
        DbIndex oldIndex = oldTable.Indexes.FirstOrDefault<DbIndex>(o => o.IndexName.Equals(dbIndex.IndexName, StringComparison.InvariantCultureIgnoreCase));
        if (oldIndex != null)
        {
          // Changed indexes are dropped and re-added. An unchanged index over a column with an
          // Update entry is scripted again, and AddIndex takes its name off m_droppedIndexes so
          // ReAddIndexes skips it.
          if (this.IndexesDiffer(dbIndex, oldIndex))
          {
            ++num;
            this.RemoveIndex(newTable.TableName, oldIndex.IndexName);
            this.AddIndex(newTable, dbIndex);
          }
          else if (this.HasAlteredColumn(dbIndex))
            this.AddIndex(newTable, dbIndex);
        }
      }
      return num;
    }

    //MSSQLComparisonProducer.CompareCheckConstraints
    public int CompareCheckConstraints(DbTable newTable, DbTable oldTable)
    {
      int num = 0;
      // Same three passes as for indexes. Here, though, a new check constraint is added whatever
      // its content, with no emptiness test.
      for (int index = 0; index < oldTable.CheckConstraints.Count; ++index)
      {
        DbCheckConstraint constraint = oldTable.CheckConstraints.ElementAt<DbCheckConstraint>(index);
        if (newTable.CheckConstraints.FirstOrDefault<DbCheckConstraint>(o => o.ConstraintName.Equals(constraint.ConstraintName, StringComparison.InvariantCultureIgnoreCase)) == null)
        {
          ++num;
          this.RemoveConstraint(newTable.TableName, constraint.ConstraintName);
        }
      }
      for (int index = 0; index < newTable.CheckConstraints.Count; ++index)
      {
        DbCheckConstraint constraint = newTable.CheckConstraints.ElementAt<DbCheckConstraint>(index);
        if (oldTable.CheckConstraints.FirstOrDefault<DbCheckConstraint>(o => o.ConstraintName.Equals(constraint.ConstraintName, StringComparison.InvariantCultureIgnoreCase)) == null)
        {
          ++num;
          this.AddCheckConstraint(newTable.TableName, constraint);
        }
      }
      for (int index = 0; index < newTable.CheckConstraints.Count; ++index)
      {
        DbCheckConstraint constraint = newTable.CheckConstraints.ElementAt<DbCheckConstraint>(index);
        DbCheckConstraint oldConstraint = oldTable.CheckConstraints.FirstOrDefault<DbCheckConstraint>(o => o.ConstraintName.Equals(constraint.ConstraintName, StringComparison.InvariantCultureIgnoreCase));
        if (oldConstraint != null)
        {
          // Changed constraints are dropped and re-added; an unchanged one whose clause names an
          // altered column is added again.
          if (this.CheckConstraintsDiffer(constraint, oldConstraint))
          {
            ++num;
            log.DebugFormat("Check constraint [{0}] has changed", constraint.ConstraintName);
            this.RemoveConstraint(newTable.TableName, constraint.ConstraintName);
            this.AddCheckConstraint(newTable.TableName, constraint);
          }
          else if (this.HasAlteredColumn(constraint))
            this.AddCheckConstraint(newTable.TableName, constraint);
        }
      }
      return num;
    }

    //MSSQLComparisonProducer.CompareReferentialConstraints
    public int CompareReferentialConstraints(DbTable newTable, DbTable oldTable)
    {
      int num = 0;
      // The passes run in a different order from the other comparisons: drop missing constraints,
      // then drop and re-add changed ones, then add new ones that have both primary and foreign
      // columns.
      for (int index = 0; index < oldTable.ReferentialConstraints.Count; ++index)
      {
        ReferentialConstraint constraint = oldTable.ReferentialConstraints.ElementAt<ReferentialConstraint>(index);
        if (newTable.ReferentialConstraints.FirstOrDefault<ReferentialConstraint>(o => o.ConstraintName.Equals(constraint.ConstraintName, StringComparison.InvariantCultureIgnoreCase)) == null)
        {
          ++num;
          log.DebugFormat("Constraint [{0}] not found in new table specification", constraint.ConstraintName);
          this.RemoveConstraint(newTable.TableName, constraint.ConstraintName);
        }
      }
      for (int index = 0; index < newTable.ReferentialConstraints.Count; ++index)
      {
        ReferentialConstraint constraint = newTable.ReferentialConstraints.ElementAt<ReferentialConstraint>(index);
        ReferentialConstraint oldConstraint = oldTable.ReferentialConstraints.FirstOrDefault<ReferentialConstraint>(o => o.ConstraintName.Equals(constraint.ConstraintName, StringComparison.InvariantCultureIgnoreCase));
        if (oldConstraint != null && this.ReferentialConstraintsDiffer(constraint, oldConstraint))
        {
          ++num;
          log.DebugFormat("Referential constraint [{0}] has changed", constraint.ConstraintName);
          // The drop is issued against newTable.TableName; the re-add takes its tables from the
          // constraint itself.
          this.RemoveConstraint(newTable.TableName, constraint.ConstraintName);
          this.AddReferentialConstraint(constraint);
        }
      }
      for (int index = 0; index < newTable.ReferentialConstraints.Count; ++index)
      {
        ReferentialConstraint constraint = newTable.ReferentialConstraints.ElementAt<ReferentialConstraint>(index);
        if (constraint.PrimaryColumns.Count != 0 && constraint.ForeignColumns.Count != 0 && oldTable.ReferentialConstraints.FirstOrDefault<ReferentialConstraint>(o => o.ConstraintName.Equals(constraint.ConstraintName, StringComparison.InvariantCultureIgnoreCase)) == null)
        {
          ++num;
          this.AddReferentialConstraint(constraint);
        }
      }
      return num;
    }

    //MSSQLComparisonProducer.ConstraintsDiffer
    private bool ConstraintsDiffer(UniqueKeyConstraint newConstraint, UniqueKeyConstraint oldConstraint)
    {
      bool flag = false;
      string constraintName = newConstraint.ConstraintName;
      // Checks stop at the first difference, in the order name, column count, clustering, fill
      // factor and column list; only that reason is logged. Names compare case-insensitively, so
      // "PK_a" and "pk_A" match. Pairs coming from CompareUniqueConstraints always share a name;
      // from ComparePrimaryConstraint a renamed key counts as a difference.
      if (!newConstraint.ConstraintName.Equals(oldConstraint.ConstraintName, StringComparison.InvariantCultureIgnoreCase))
      {
        log.DebugFormat("Constraint [{0}] name has changed.", constraintName);
        flag = true;
      }
      else if (newConstraint.Columns.Count != oldConstraint.Columns.Count)
      {
        log.DebugFormat("Constraint [{0}] column count has changed.", constraintName);
        flag = true;
      }
      else if (newConstraint.IsClustered != oldConstraint.IsClustered)
      {
        log.DebugFormat("Constraint [{0}] clustering has changed.", constraintName);
        flag = true;
      }
      else if (newConstraint.FillFactor != oldConstraint.FillFactor)
      {
        log.DebugFormat("Constraint [{0}] fill factor has changed.", constraintName);
        flag = true;
      }
      else if (this.ColumnListDiffer(newConstraint.Columns, oldConstraint.Columns))
      {
        log.DebugFormat("Constraint [{0}] column list has changed.", constraintName);
        flag = true;
      }
      return flag;
    }

    //MSSQLComparisonProducer.PrepareRemovePK
    private void PrepareRemovePK(DbTable newTable, DbTable oldTable)
    {
      log.DebugFormat("Preparing removal of PK {0}", oldTable.PrimaryKey.ConstraintName);
      // Foreign keys the importer reports for the old key are dropped on their own tables first,
      // because a referenced key cannot be dropped. The key itself is dropped only if it has a
      // name. Repeated calls emit nothing new for names already dropped.
      Collection<ReferentialConstraint> referentialConstraintCollection = this.m_importer.ConstraintForeignKeys(newTable.TableName, oldTable.PrimaryKey);
      for (int index = 0; index < referentialConstraintCollection.Count; ++index)
      {
        ReferentialConstraint referentialConstraint = referentialConstraintCollection.ElementAt<ReferentialConstraint>(index);
        this.RemoveConstraint(referentialConstraint.ForeignKeyTable, referentialConstraint.ConstraintName);
      }
      if (!string.IsNullOrEmpty(oldTable.PrimaryKey.ConstraintName))
        this.RemoveConstraint(newTable.TableName, oldTable.PrimaryKey.ConstraintName);
    }

    //MSSQLComparisonProducer.ProcessColumnModifications
    private void ProcessColumnModifications(DbTable newTable, DbTable oldTable, bool ignorePK)
    {
      log.Debug("Processing column modifications");
      // Runs the work list in three passes (adds, then updates, then removes) and skips Processed
      // entries. The first call, from CompareColumns with ignorePK true, defers primary-key
      // entries to m_alteredPrimaryKeys and leaves them unprocessed. The second call, from
      // ComparePrimaryConstraint with ignorePK false, scripts only what the first call deferred.
      for (int index = 0; index < this.m_columnsToModify.Count; ++index)
      {
        ModifyColumn modifyColumn = this.m_columnsToModify.Column(index);
        if (!modifyColumn.Processed && modifyColumn.ModificationType == DbModification.Add)
        {
          // Add entries carry no OldColumn (CompareColumns passes null), so only the new column is
          // tested here.
          if (ignorePK && modifyColumn.Column.IsPrimaryKey)
          {
            this.m_alteredPrimaryKeys.Add(modifyColumn.Column);
          }
          else
          {
            this.AddColumn(modifyColumn.Column);
            modifyColumn.Processed = true;
          }
        }
      }
      // Before any update is scripted, the table's live check constraints are dropped when the
      // work list reports unprocessed alterations.
      if (this.m_columnsToModify.UnprocessedAlterationCount() != 0)
        this.DropLiveTableCheckConstraints(newTable.TableName);
      for (int index = 0; index < this.m_columnsToModify.Count; ++index)
      {
        ModifyColumn modifyColumn = this.m_columnsToModify.Column(index);
        if (!modifyColumn.Processed && modifyColumn.ModificationType == DbModification.Update)
        {
          if (ignorePK && (modifyColumn.Column.IsPrimaryKey || modifyColumn.OldColumn.IsPrimaryKey))
          {
            this.m_alteredPrimaryKeys.Add(modifyColumn.Column);
            continue;
          }
          // For every updated column, its dependencies are dropped before the change. These are
          // foreign keys on the column, indexes on every non-Add column in the work list, and all
          // of the column's constraints. Repeats across columns add nothing, because RemoveIndex
          // and RemoveConstraint skip names already dropped.
          this.DropLiveReferentialConstraints(modifyColumn.Column.ColumnName, newTable.TableName);
          this.DropLiveColumnIndexes(newTable);
          this.DropLiveColumnConstraints(modifyColumn.Column, false);
          // A column that is computed on either side is dropped and re-added rather than altered.
          if (modifyColumn.Column.IsComputed || modifyColumn.OldColumn.IsComputed)
          {
            this.RemoveColumn(newTable, modifyColumn.Column);
            this.AddColumn(modifyColumn.Column);
          }
          else
          {
            // Turning a plain column into an identity stops the whole comparison with
            // PrimaryKeyConversionException.
            if (modifyColumn.Column.IsIdentity && !modifyColumn.OldColumn.IsIdentity)
              throw new PrimaryKeyConversionException("Cannot change an existing column to an identity type");
            // Shrinking a column that is neither key nor identity, within the same type group,
            // first scripts UPDATEs that fit existing values to the new size. For example,
            // NVARCHAR 50 becoming 20 trims strings longer than 20 characters.
            if (!modifyColumn.Column.IsPrimaryKey && !modifyColumn.Column.IsIdentity && (modifyColumn.Column.Length < modifyColumn.OldColumn.Length && this.AreCompatibleTypes(modifyColumn.Column, modifyColumn.OldColumn)))
              this.TruncationSql(modifyColumn.Column);
            // Removing the identity property goes through ProcessRemoveIdentity, which scripts
            // nothing when the table has rows; the entry is still marked processed below.
            if (modifyColumn.OldColumn.IsIdentity && !modifyColumn.Column.IsIdentity)
            {
              this.ProcessRemoveIdentity(newTable, modifyColumn);
            }
            else
            {
              this.AlterColumn(modifyColumn.Column, modifyColumn.OldColumn);
            }
          }
          modifyColumn.Processed = true;
        }
      }

      for (int index = 0; index < this.m_columnsToModify.Count; ++index)
      {
        ModifyColumn modification = this.m_columnsToModify.Column(index);
        if (!modification.Processed && modification.ModificationType == DbModification.Remove)
        {
          // For Remove entries OldColumn is the same object as Column (see CompareColumns), so
          // either flag identifies a key column.
          if (ignorePK && (modification.Column.IsPrimaryKey || modification.OldColumn.IsPrimaryKey))
          {
            this.m_alteredPrimaryKeys.Add(modification.Column);
          }
          else
          {
            // Columns the new table lists in MarkedForDeath are not dropped now. They are queued
            // in m_markedForDeath with ParentTable set, after their foreign keys and primary key
            // are dropped if they are key or identity columns. Other removed columns are dropped
            // immediately, after their indexes and constraints.
            DbColumn dbColumn = newTable.MarkedForDeath.FirstOrDefault<DbColumn>(o => o.ColumnName.Equals(modification.Column.ColumnName, StringComparison.InvariantCultureIgnoreCase));
            this.DropLiveColumnIndexes(newTable);
            this.DropLiveColumnConstraints(modification.Column, false);
            if (dbColumn != null)
            {
              if (dbColumn.IsPrimaryKey || dbColumn.IsIdentity)
                this.PrepareRemovePK(newTable, oldTable);
              dbColumn.ParentTable = newTable.TableName;
              this.m_markedForDeath.Add(dbColumn);
            }
            else
              this.RemoveColumn(newTable, modification.Column);
            modification.Processed = true;
          }
        }
      }
    }

    //MSSQLComparisonProducer.AddPrimaryConstraint
    private void AddPrimaryConstraint(DbTable table)
    {
      log.DebugFormat("Adding PK constraint to table: {0}", table.TableName);
      // The key's name is taken off m_droppedConstraints after the ADD, so it no longer counts as
      // dropped.
      this.AddSql(table.PrimaryKey.FireBeforeAddConstraintEvent(this));
      this.AddSql(this.m_generator.AddPrimaryConstraintDefinition(table));
      this.RemoveFromConstraintList(table.PrimaryKey.ConstraintName);
      this.AddSql(table.PrimaryKey.FireAfterAddConstraintEvent(this));
    }

    //MSSQLComparisonProducer.ColumnListDiffer
    private bool ColumnListDiffer(DbColumnList list1, DbColumnList list2)
    {
      bool flag = false;
      // Lists are compared position by position, so order matters: (A asc, B asc) against (B asc,
      // A asc) differs at index 0 by name. The flag is only tested at the top of each iteration,
      // so a name change and a direction change at the same position are both logged before the
      // loop stops.
      if (list1.Count != list2.Count)
      {
        flag = true;
      }
      else
      {
        for (int index = 0; index < list1.Count; ++index)
        {
          if (flag)
            break;
          DbColumn dbColumn1 = list1.Column(index);
          DbColumn dbColumn2 = list2.Column(index);
          if (!dbColumn1.ColumnName.Equals(dbColumn2.ColumnName, StringComparison.InvariantCultureIgnoreCase))
          {
            log.DebugFormat("Column order has changed; expected {0} but got {1}", dbColumn1.ColumnName, dbColumn2.ColumnName);
            flag = true;
          }
          if (dbColumn1.IsAscending != dbColumn2.IsAscending)
          {
            log.DebugFormat("Column key {0} direction property has changed", dbColumn2.ColumnName);
            flag = true;
          }
        }
      }
      return flag;
    }

    //MSSQLComparisonProducer.AddColumn
    private void AddColumn(DbColumn column)
    {
      log.DebugFormat("Adding column {0}", column.ColumnName);
      // AddSql ignores null or empty hook results, so hooks that return nothing add no lines.
      this.AddSql(column.FireBeforeAddColumnEvent(this));
      this.AddSql(this.m_generator.AddColumnDefinition(column));
      this.AddSql(column.FireAfterAddColumnEvent(this));
    }

    //MSSQLComparisonProducer.RemoveColumn
    private void RemoveColumn(DbTable table, DbColumn column)
    {
      log.DebugFormat("Removing column {0} from table {1}", column.ColumnName, table.TableName);
      // A column with no name is ignored. The name is recorded once in m_droppedColumns, and this
      // overload takes its removal hooks from the table.
      if (string.IsNullOrEmpty(column.ColumnName))
        return;
      if (this.m_droppedColumns.FirstOrDefault<string>(o => o.Equals(column.ColumnName, StringComparison.InvariantCultureIgnoreCase)) == null)
        this.m_droppedColumns.Add(column.ColumnName);
      this.AddSql(table.FireBeforeColumnRemoveEvent(this, column));
      this.AddSql(this.m_generator.DropColumnDefinition(column));
      this.AddSql(table.FireAfterColumnRemoveEvent(this, column));
    }

    //MSSQLComparisonProducer.RemoveColumn
    private void RemoveColumn(DbColumn column)
    {
      // Takes its removal hooks from the column rather than a table; ProcessMarkedForDeath uses
      // this overload.
      if (string.IsNullOrEmpty(column.ColumnName))
        return;
      if (this.m_droppedColumns.FirstOrDefault<string>(o => o.Equals(column.ColumnName, StringComparison.InvariantCultureIgnoreCase)) == null)
        this.m_droppedColumns.Add(column.ColumnName);
      this.AddSql(column.FireBeforeColumnRemoveEvent(this));
      this.AddSql(this.m_generator.DropColumnDefinition(column));
      this.AddSql(column.FireAfterColumnRemoveEvent(this));
    }

    //MSSQLComparisonProducer.AlterColumn
    private void AlterColumn(DbColumn newColumn, DbColumn oldColumn)
    {
      log.DebugFormat("Altering column {0}", newColumn.ColumnName);
      this.AddSql(newColumn.FireBeforeColumnChangeEvent(this));
      this.AddSql(this.m_generator.AlterColumnDefinition(newColumn, oldColumn));
      this.AddSql(newColumn.FireAfterColumnChangeEvent(this));
    }

    //MSSQLComparisonProducer.DropLiveTableReferentialConstraints
    private void DropLiveTableReferentialConstraints(string columnName, string tableName)
    {
      // Each foreign key the importer returns for this table and column is dropped on its own
      // ForeignKeyTable, which may be another table.
      Collection<ReferentialConstraint> referentialConstraintCollection = this.m_importer.TableForeignKeys(tableName, columnName);
      for (int index = 0; index < referentialConstraintCollection.Count; ++index)
      {
        ReferentialConstraint referentialConstraint = referentialConstraintCollection.ElementAt<ReferentialConstraint>(index);
        this.RemoveConstraint(referentialConstraint.ForeignKeyTable, referentialConstraint.ConstraintName);
      }
    }

    //MSSQLComparisonProducer.DropLiveReferentialConstraints
    private void DropLiveReferentialConstraints(string columnName, string tableName)
    {
      log.DebugFormat("Dropping FK constraints on column: {0} in table: {1}", columnName, tableName);
      // Column-level foreign keys are looked up only for a non-zero column id. The table-level
      // lookup below runs either way, and RemoveConstraint ignores any key found by both.
      int columnId = this.m_importer.ColumnId(tableName, columnName);
      if (columnId != 0)
      {
        Collection<ReferentialConstraint> referentialConstraintCollection = this.m_importer.ColumnForeignKeys(tableName, columnId);
        for (int index = 0; index < referentialConstraintCollection.Count; ++index)
        {
          ReferentialConstraint referentialConstraint = referentialConstraintCollection.ElementAt<ReferentialConstraint>(index);
          this.RemoveConstraint(referentialConstraint.ForeignKeyTable, referentialConstraint.ConstraintName);
        }
      }
      this.DropLiveTableReferentialConstraints(columnName, tableName);
    }

    //MSSQLComparisonProducer.DropLiveColumnIndexes
    private void DropLiveColumnIndexes(DbTable table)
    {
      Collection<string> targetIndexes = new Collection<string>();
      Collection<string> targetConstraints = new Collection<string>();
      // Gathers the indexes and constraints the importer reports for every Update and Remove entry
      // in the work list, not only the column being changed, then drops them all. Add entries are
      // skipped, since those columns are not in the old table.
      for (int index = 0; index < this.m_columnsToModify.Count; ++index)
      {
        ModifyColumn modifyColumn = this.m_columnsToModify.Column(index);
        if (modifyColumn.ModificationType != DbModification.Add)
          this.m_importer.ColumnIndexes(table, modifyColumn.Column, ref targetIndexes, ref targetConstraints);
      }
      for (int index = 0; index < targetIndexes.Count; ++index)
        this.RemoveIndex(table.TableName, targetIndexes.ElementAt<string>(index));
      for (int index = 0; index < targetConstraints.Count; ++index)
        this.RemoveConstraint(table.TableName, targetConstraints.ElementAt<string>(index));
    }

    //MSSQLComparisonProducer.AreCompatibleTypes
    private bool AreCompatibleTypes(DbColumn column1, DbColumn column2)
    {
      // Two columns count as compatible when the dictionary puts both XType values in the same
      // group; truncation SQL is only scripted for such pairs.
      return DbDictionaryFactory.Dictionary().XTypeGroup(column1.XType) == DbDictionaryFactory.Dictionary().XTypeGroup(column2.XType);
    }

    //MSSQLComparisonProducer.TruncationSql
    private void TruncationSql(DbColumn column)
    {
      // For the listed narrow types, values below the lower bound (str1) or above the upper bound
      // (str2) written below are clamped with two UPDATEs. For VARCHAR and NVARCHAR only str1 is
      // set, to the new length, so a single LEFT() update trims longer strings and the clamping
      // step is skipped. Any other type leaves both empty and scripts nothing.
      string str1 = string.Empty;
      string str2 = string.Empty;
      string tableName = column.ParentTable;
      string columnName = column.ColumnName;
      string upper = column.DataType.ToUpper();
      if (upper.Equals("SMALLDATETIME"))
      {
        str1 = "'19000101'";
        str2 = "'20790606'";
      }
      else if (upper.Equals("SMALLINT"))
      {
        str1 = "-32768";
        str2 = "32767";
      }
      else if (upper.Equals("TINYINT"))
      {
        str1 = "0";
        str2 = "255";
      }
      else if (upper.Equals("SMALLMONEY"))
      {
        str1 = "-214748.36";
        str2 = "214748.36";
      }
      else if (upper.Equals("VARCHAR") || upper.Equals("NVARCHAR"))
      {
        int length = column.Length;
        str1 = length.ToString();
        // With table Orders, column Note and length 20 this yields: UPDATE Orders SET Note =
        // LEFT(Note, 20) WHERE LEN(Note) > 20.
        this.AddSql(string.Format("UPDATE {0} SET {1} = LEFT({2}, {3}) WHERE LEN({4}) > {5}", tableName, columnName, columnName, str1, columnName, str1));
      }
      if (str1.Length <= 0 || str2.Length <= 0)
        return;
      this.AddSql(string.Format("UPDATE {0} SET {1} = {2} WHERE {3} < {4}", tableName, columnName, str1, columnName, str1));
      this.AddSql(string.Format("UPDATE {0} SET {1} = {2} WHERE {3} > {4}", tableName, columnName, str2, columnName, str2));
    }

    //MSSQLComparisonProducer.ProcessRemoveIdentity
    private void ProcessRemoveIdentity(DbTable newTable, ModifyColumn modification)
    {
      // Only a table with a row count of 0 gets the identity removed. This is done by clearing the
      // column's indexes and constraints, then dropping and re-adding the column between the
      // column-change hooks.
      if (this.m_importer.RecordCount(newTable.TableName) != 0)
        return;
      this.AddSql(modification.Column.FireBeforeColumnChangeEvent(this));
      this.DropLiveColumnIndexes(newTable);
      this.DropLiveColumnConstraints(modification.Column, false);
      this.RemoveColumn(newTable, modification.Column);
      this.AddColumn(modification.Column);
      this.AddSql(modification.Column.FireAfterColumnChangeEvent(this));
    }

    //MSSQLComparisonProducer.RemoveFromConstraintList
    private void RemoveFromConstraintList(string constraintName)
    {
      // The lookup is case-insensitive and the stored spelling is what gets removed; a name not
      // present is a no-op.
      string str = this.m_droppedConstraints.FirstOrDefault<string>(o => o.Equals(constraintName, StringComparison.InvariantCultureIgnoreCase));
      if (str == null)
        return;
      this.m_droppedConstraints.Remove(str);
    }

    //MSSQLComparisonProducer.RemoveFromIndexList
    private void RemoveFromIndexList(string indexName)
    {
      string str = this.m_droppedIndexes.FirstOrDefault<string>(o => o.Equals(indexName, StringComparison.InvariantCultureIgnoreCase));
      if (str == null)
        return;
      this.m_droppedIndexes.Remove(str);
    }

    //MSSQLComparisonProducer.RemoveConstraint
    private void RemoveConstraint(string tableName, string constraintName)
    {
      // Emits at most one DROP per constraint name until the name is taken back off the list by
      // Clear or an Add* call. The table name plays no part in the check, so the same name on a
      // second table is also skipped.
      if (this.m_droppedConstraints.FirstOrDefault<string>(o => o.Equals(constraintName, StringComparison.InvariantCultureIgnoreCase)) != null)
        return;
      this.m_droppedConstraints.Add(constraintName);
      this.AddSql(this.m_generator.DropConstraintDefinition(tableName, constraintName));
    }

    //MSSQLComparisonProducer.RemoveIndex
    private void RemoveIndex(string tableName, string indexName)
    {
      // Same rule for indexes: one DROP per index name, whatever the table.
      if (this.m_droppedIndexes.FirstOrDefault<string>(o => o.Equals(indexName, StringComparison.InvariantCultureIgnoreCase)) != null)
        return;
      this.m_droppedIndexes.Add(indexName);
      this.AddSql(this.m_generator.DropIndexDefinition(tableName, indexName));
    }

    //MSSQLComparisonProducer.AddUniqueConstraint
    private void AddUniqueConstraint(DbTable table, UniqueKeyConstraint constraint)
    {
      this.AddSql(constraint.FireBeforeAddConstraintEvent(this));
      this.AddSql(this.m_generator.AddUniqueConstraintDefinition(table, constraint));
      // Taking the name off the dropped list keeps ReAddUKConstraints from adding this constraint
      // a second time.
      this.RemoveFromConstraintList(constraint.ConstraintName);
      this.AddSql(constraint.FireAfterAddConstraintEvent(this));
    }

    //MSSQLComparisonProducer.AddIndex
    private void AddIndex(DbTable table, DbIndex index)
    {
      // The name is removed from m_droppedIndexes before scripting, so ReAddIndexes will not add
      // this index again.
      this.RemoveFromIndexList(index.IndexName);
      this.AddSql(index.FireBeforeAddIndexEvent(this));
      this.AddSql(this.m_generator.AddIndexConstraintDefinition(table, index));
      this.AddSql(index.FireAfterAddIndexEvent(this));
    }

    //MSSQLComparisonProducer.IndexesDiffer
    private bool IndexesDiffer(DbIndex newIndex, DbIndex oldIndex)
    {
      bool flag = false;
      // The first difference wins, in the order name, column count, uniqueness, clustering, fill
      // factor, filter and column list. Only that reason is logged.
      if (!newIndex.IndexName.Equals(oldIndex.IndexName, StringComparison.InvariantCultureIgnoreCase))
      {
        log.DebugFormat("Index [{0}] name has changed", newIndex.IndexName);
        flag = true;
      }
      else if (newIndex.Columns.Count != oldIndex.Columns.Count)
      {
        log.DebugFormat("Index [{0}] column count has changed", newIndex.IndexName);
        flag = true;
      }
      else if (newIndex.IsUnique != oldIndex.IsUnique)
      {
        log.DebugFormat("Index [{0}] uniqueness has changed", newIndex.IndexName);
        flag = true;
      }
      else if (newIndex.IsClustered != oldIndex.IsClustered)
      {
        log.DebugFormat("Index [{0}] clustering has changed", newIndex.IndexName);
        flag = true;
      }
      else if (newIndex.FillFactor != oldIndex.FillFactor)
      {
        log.DebugFormat("Index [{0}] fill factor has changed", newIndex.IndexName);
        flag = true;
      }
      else if (newIndex.Filter != oldIndex.Filter)
      {
        log.DebugFormat("Index [{0}] filter has changed", newIndex.IndexName);
        flag = true;
      }
      else if (this.ColumnListDiffer(newIndex.Columns, oldIndex.Columns))
      {
        log.DebugFormat("Index [{0}] column list has changed", newIndex.IndexName);
        flag = true;
      }
      return flag;
    }

    //MSSQLComparisonProducer.HasAlteredColumn
    private bool HasAlteredColumn(DbIndex index)
    {
      bool flag = false;
      // True as soon as any indexed column has an Update entry in the work list.
      for (int index1 = 0; index1 < index.Columns.Count; ++index1)
      {
        if (this.HasAlteredColumn(index.Columns.Column(index1).ColumnName))
        {
          flag = true;
          break;
        }
      }
      return flag;
    }

    //MSSQLComparisonProducer.HasAlteredColumn
    private bool HasAlteredColumn(string columnName)
    {
      bool flag = false;
      // Only Update entries count; added or removed columns do not. Names compare
      // case-insensitively.
      for (int index = 0; index < this.m_columnsToModify.Count; ++index)
      {
        if (this.m_columnsToModify.Column(index).ModificationType == DbModification.Update)
        {
          DbColumn dbColumn = this.m_columnsToModify.Column(index).Column;
          if (dbColumn.ColumnName.Equals(columnName, StringComparison.InvariantCultureIgnoreCase))
          {
            flag = true;
            break;
          }
        }
      }
      return flag;
    }

    //MSSQLComparisonProducer.HasAlteredColumn
    private bool HasAlteredColumn(DbCheckConstraint constraint)
    {
      bool flag = false;
      // Splits the check clause into runs of letters, digits and underscores and treats each run
      // as a possible column name. For example "[Qty] > 0 AND Price_2 >= 1" yields Qty, 0, AND,
      // Price_2 and 1. Keywords and literals match no altered column and are harmless.
      Collection<string> supVars = new Collection<string>();
      string str = string.Empty;
      foreach (char c in constraint.CheckClause.ToCharArray())
      {
        if (char.IsLetterOrDigit(c) || c == '_')
        {
          str += c.ToString();
        }
        else
        {
          if (str.Length != 0)
            supVars.Add(str);
          str = string.Empty;
        }
      }
      // Flushes the last run when the clause ends inside a word.
      if (str.Length != 0)
        supVars.Add(str);
      for (int index = 0; index < supVars.Count; ++index)
      {
        if (this.HasAlteredColumn(supVars.ElementAt<string>(index)))
        {
          flag = true;
          break;
        }
      }
      return flag;
    }

    //MSSQLComparisonProducer.AddCheckConstraint
    private void AddCheckConstraint(string tableName, DbCheckConstraint constraint)
    {
      this.AddSql(constraint.FireBeforeAddConstraintEvent(this));
      // As in the other Add* methods, the name comes off the dropped list; here that happens
      // before the ADD is generated.
      this.RemoveFromConstraintList(constraint.ConstraintName);
      this.AddSql(this.m_generator.AddCheckConstraintDefinition(tableName, constraint));
      this.AddSql(constraint.FireAfterAddConstraintEvent(this));
    }

    //MSSQLComparisonProducer.CheckConstraintsDiffer
    private bool CheckConstraintsDiffer(DbCheckConstraint newConstraint, DbCheckConstraint oldConstraint)
    {
      bool flag = false;
      // The name compares case-insensitively but the clause with ordinal equality. A difference in
      // letter case or spacing alone therefore counts as a change and leads to a drop and re-add.
      if (!newConstraint.ConstraintName.Equals(oldConstraint.ConstraintName, StringComparison.InvariantCultureIgnoreCase))
      {
        log.Debug("Constraint name has changed");
        flag = true;
      }
      else if (!newConstraint.CheckClause.Equals(oldConstraint.CheckClause))
      {
        log.DebugFormat("Constraint check clause has changed Old [{0}] New [{1}]", oldConstraint.CheckClause, newConstraint.CheckClause);
        flag = true;
      }
      return flag;
    }

    //MSSQLComparisonProducer.ReferentialConstraintsDiffer
    private bool ReferentialConstraintsDiffer(ReferentialConstraint newConstraint, ReferentialConstraint oldConstraint)
    {
      bool flag = false;
      // The first difference wins: name, primary table, foreign table, update rule, delete rule,
      // then the primary and foreign column lists in order through ColumnListDiffer.
      if (!newConstraint.ConstraintName.Equals(oldConstraint.ConstraintName, StringComparison.InvariantCultureIgnoreCase))
      {
        log.DebugFormat("Constraint [{0}] name has changed", newConstraint.ConstraintName);
        flag = true;
      }
      else if (!newConstraint.PrimaryKeyTable.Equals(oldConstraint.PrimaryKeyTable, StringComparison.InvariantCultureIgnoreCase))
      {
        log.DebugFormat("Constraint [{0}] primary key table has changed", newConstraint.ConstraintName);
        flag = true;
      }
      else if (!newConstraint.ForeignKeyTable.Equals(oldConstraint.ForeignKeyTable, StringComparison.InvariantCultureIgnoreCase))
      {
        log.DebugFormat("Constraint [{0}] foreign key table has changed", newConstraint.ConstraintName);
        flag = true;
      }
      else if (newConstraint.UpdateRule != oldConstraint.UpdateRule)
      {
        log.DebugFormat("Constraint [{0}] update rule has changed", newConstraint.ConstraintName);
        flag = true;
      }
      else if (newConstraint.DeleteRule != oldConstraint.DeleteRule)
      {
        log.DebugFormat("Constraint [{0}] delete rule has changed", newConstraint.ConstraintName);
        flag = true;
      }
      else if (this.ColumnListDiffer(newConstraint.PrimaryColumns, oldConstraint.PrimaryColumns))
      {
        log.DebugFormat("Constraint [{0}] primary columns have changed", newConstraint.ConstraintName);
        flag = true;
      }
      else if (this.ColumnListDiffer(newConstraint.ForeignColumns, oldConstraint.ForeignColumns))
      {
        log.DebugFormat("Constraint [{0}] foreign columns have changed", newConstraint.ConstraintName);
        flag = true;
      }
      return flag;
    }

    //MSSQLComparisonProducer.AddReferentialConstraint
    private void AddReferentialConstraint(ReferentialConstraint constraint)
    {
      this.AddSql(constraint.FireBeforeAddConstraintEvent(this));
      this.RemoveFromConstraintList(constraint.ConstraintName);
      this.AddSql(this.m_generator.AddReferentialConstraintDefinition(constraint));
      this.AddSql(constraint.FireAfterAddConstraintEvent(this));
    }

    //MSSQLComparisonProducer.TableExists
    private bool TableExists(DbTable table)
    {
      // Zero columns is the only test, so an old table read back empty takes the creation path in
      // DoComparison.
      return table.Columns.Count != 0;
    }

    //MSSQLComparisonProducer.CompareColumns
    private void CompareColumns(DbTable newTable, DbTable oldTable)
    {
      try
      {
        // Builds the work list by case-insensitive name. Old columns absent from the new table
        // become Remove entries whose column and old column are the same object. New columns
        // absent from the old table become Add entries with no old column. Columns on both sides
        // that ColumnsMatch rejects become Update entries. Everything except primary-key work is
        // then scripted, and ComparePrimaryConstraint finishes the rest.
        for (int index = 0; index < oldTable.Columns.Count; ++index)
        {
          DbColumn column = oldTable.Columns.Column(index);
          if (newTable.Columns.FirstOrDefault<DbColumn>(o => o.ColumnName.Equals(column.ColumnName, StringComparison.InvariantCultureIgnoreCase)) == null)
          {
            log.DebugFormat("Removing column {0}", column.ColumnName);
            this.m_columnsToModify.AddColumn(column, column, DbModification.Remove);
          }
        }
      }
      catch (Exception ex)
      {
        log.Error("CompareColumns, delete column error", ex);
        throw new Exception(string.Format("deleteColumn: {0}", ex.Message));
      }
      try
      {
        for (int index = 0; index < newTable.Columns.Count; ++index)
        {
          DbColumn column = newTable.Columns.Column(index);
          if (oldTable.Columns.FirstOrDefault<DbColumn>(o => o.ColumnName.Equals(column.ColumnName, StringComparison.InvariantCultureIgnoreCase)) == null)
          {
            log.DebugFormat("Adding column {0}", column.ColumnName);
            this.m_columnsToModify.AddColumn(column, null, DbModification.Add);
          }
        }
      }
      catch (Exception ex)
      {
        log.Error("CompareColumns, new column error", ex);
        throw new Exception(string.Format("newColumn: {0}", ex.Message));
      }
      try
      {
        for (int index = 0; index < newTable.Columns.Count; ++index)
        {
          DbColumn newColumn = newTable.Columns.Column(index);
          DbColumn oldColumn = oldTable.Columns.FirstOrDefault<DbColumn>(o => o.ColumnName.Equals(newColumn.ColumnName, StringComparison.InvariantCultureIgnoreCase));
          // ColumnsMatch may itself script the drop of a default constraint, so SQL can be added
          // while the list is still being built.
          if (oldColumn != null && !this.ColumnsMatch(newColumn, oldColumn))
            this.m_columnsToModify.AddColumn(newColumn, oldColumn, DbModification.Update);
        }
      }
      catch (Exception ex)
      {
        log.Error("CompareColumns, alter column error", ex);
        throw new Exception(string.Format("Column Alteration: {0}", ex.Message));
      }
      this.ProcessColumnModifications(newTable, oldTable, true);
    }

    //MSSQLComparisonProducer.ReAddIndexes
    private void ReAddIndexes(DbTable table)
    {
      // Any index of the new table whose name is still on the dropped list after all passes is
      // added back.
      for (int index = 0; index < table.Indexes.Count; ++index)
      {
        DbIndex dbIndex = table.Indexes.ElementAt<DbIndex>(index);
        if (this.m_droppedIndexes.FirstOrDefault<string>(o => o.Equals(dbIndex.IndexName, StringComparison.InvariantCultureIgnoreCase)) != null)
          this.AddIndex(table, dbIndex);
      }
    }

    //MSSQLComparisonProducer.ReAddUKConstraints
    private void ReAddUKConstraints(DbTable table)
    {
      // Any unique constraint of the new table whose name is still on the dropped list after all
      // passes is added back.
      for (int index = 0; index < table.UniqueConstraints.Count; ++index)
      {
        UniqueKeyConstraint constraint = table.UniqueConstraints.ElementAt<UniqueKeyConstraint>(index);
        if (this.m_droppedConstraints.FirstOrDefault<string>(o => o.Equals(constraint.ConstraintName, StringComparison.InvariantCultureIgnoreCase)) != null)
          this.AddUniqueConstraint(table, constraint);
      }
    }

    //MSSQLComparisonProducer.DisableTriggers
    private void DisableTriggers(DbTable table)
    {
      // Nothing is added when the script is empty or the table does not require trigger disabling.
      // Otherwise the disable statement is inserted at index 0 and the enable statement appended.
      // A three-statement script thus becomes five, with the original three in between.
      if (!Enumerable.Any<string>(this.AlterationSql) || !table.RequiresTriggerDisabling)
        return;
      log.DebugFormat("Disabling triggers for updates to {0}", table.TableName);
      this.m_alterationSql.Insert(0, this.m_generator.DisableAllTriggerDefinition(table.TableName));
      this.AddSql(this.m_generator.EnableAllTriggerDefinition(table.TableName));
    }

    //MSSQLComparisonProducer.ColumnsMatch
    private bool ColumnsMatch(DbColumn newColumn, DbColumn oldColumn)
    {
      // The checks run with no early exit so each difference is logged; any one of them makes the
      // result false.
      bool flag = true;
      // A computed column is judged only by its text against the old column's extended property
      // under DbColumn.ExtendedPropertyComputed, compared ordinally. Type, nullability and default
      // are not checked for it.
      if (newColumn.IsComputed)
      {
        if (!newColumn.ComputedText.Equals(oldColumn.GetExtendedPropertyValue(DbColumn.ExtendedPropertyComputed)))
        {
          log.DebugFormat("Column [{0}] computed text was changed", newColumn.ColumnName);
          flag = false;
        }
      }
      else
      {
        // The type counts as changed only when both the declared names and the dictionary's names
        // for the XType codes differ. Two spellings that map to the same dictionary name are
        // therefore treated as equal.
        if (!newColumn.DataType.Equals(oldColumn.DataType, StringComparison.InvariantCultureIgnoreCase) && !DbDictionaryFactory.Dictionary().DataName(newColumn.XType).Equals(DbDictionaryFactory.Dictionary().DataName(oldColumn.XType), StringComparison.InvariantCultureIgnoreCase))
        {
          log.DebugFormat("Column [{0}] data type has changed was [{1}] now [{2}]", newColumn.ColumnName, oldColumn.DataType, newColumn.DataType);
          flag = false;
        }
        // When the new definition has no default but the old one does, the live default is
        // scripted for removal right away with defaultOnly true. This alone does not make the
        // columns mismatch.
        if (oldColumn.HasDefault() && !newColumn.HasDefault())
          this.DropLiveColumnConstraints(newColumn, true);
        if (oldColumn.IsIdentity != newColumn.IsIdentity)
        {
          log.DebugFormat("Column [{0}] identity field has changed", newColumn.ColumnName);
          flag = false;
        }
        // Collation is compared only for types the dictionary says need one; SetCollation has
        // already filled blank collations on the new side from the table.
        if (DbDictionaryFactory.Dictionary().RequiresCollation(newColumn.DataType) && oldColumn.Collation != newColumn.Collation)
        {
          log.DebugFormat("Column [{0}] collation has changed", newColumn.ColumnName);
          flag = false;
        }
        // Length is compared for types that need a length. Precision and scale are compared only
        // for types that need precision and no length.
        if (DbDictionaryFactory.Dictionary().RequiresLength(newColumn.DataType))
        {
          if (newColumn.Length != oldColumn.Length)
          {
            log.DebugFormat("Column [{0}] length has changed", newColumn.ColumnName);
            flag = false;
          }
        }
        else if (DbDictionaryFactory.Dictionary().RequiresPrecision(newColumn.DataType) && (newColumn.NumericPrecision != oldColumn.NumericPrecision || newColumn.NumericScale != oldColumn.NumericScale))
        {
          log.DebugFormat("Column [{0}] precision/scale has changed", newColumn.ColumnName);
          flag = false;
        }
        if (newColumn.IsNullable != oldColumn.IsNullable)
        {
          log.DebugFormat("Column [{0}] nullable has changed", newColumn.ColumnName);
          flag = false;
        }
        // A new default that is missing on the old column, or differs from it ignoring case, is a
        // change; a default that disappeared was handled above.
        if (newColumn.HasDefault() && (!newColumn.ColumnDefault.Equals(oldColumn.ColumnDefault, StringComparison.InvariantCultureIgnoreCase) || !oldColumn.HasDefault()))
        {
          log.DebugFormat("Column [{0}] default value has changed", newColumn.ColumnName);
          flag = false;
        }
      }
      return flag;
    }

    //MSSQLComparisonProducer.DropLiveColumnConstraints
    private void DropLiveColumnConstraints(DbColumn column, bool defaultOnly)
    {
      // The importer returns constraint names for the column, given the defaultOnly flag; each is
      // dropped on the column's ParentTable.
      Collection<string> collection = this.m_importer.DropLiveColumnConstraints(column, defaultOnly);
      for (int index = 0; index < collection.Count; ++index)
      {
        string constraintName = collection.ElementAt<string>(index);
        this.RemoveConstraint(column.ParentTable, constraintName);
      }
    }

    //MSSQLComparisonProducer.DropLiveTableCheckConstraints
    private void DropLiveTableCheckConstraints(string tableName)
    {
      // Each live check constraint name the importer returns for the table goes through
      // RemoveConstraint, so names already dropped are skipped.
      Collection<string> collection = this.m_importer.DropLiveTableCheckConstraints(tableName);
      for (int index = 0; index < collection.Count; ++index)
      {
        string constraintName = collection.ElementAt<string>(index);
        this.RemoveConstraint(tableName, constraintName);
      }
    }

    //See interface IDbComparisonProducer.ProcessMarkedForDeath
    public void ProcessMarkedForDeath()
    {
      // Must follow the DoComparison calls that queued columns, since the queue is only filled
      // there. Each queued column's live constraints are dropped, then the column. The statements
      // are appended to AlterationSql, which the next DoComparison clears, and the queue itself is
      // not emptied here.
      if (this.m_markedForDeath.Count <= 0)
        return;
      log.InfoFormat("Processing {0} columns marked for removal", this.m_markedForDeath.Count.ToString());
      for (int index = 0; index < this.m_markedForDeath.Count; ++index)
      {
        DbColumn column = this.m_markedForDeath.Column(index);
        this.DropLiveColumnConstraints(column, false);
        this.RemoveColumn(column);
      }
    }

    public string DbName
    {
      get
      {
        return this.m_dbName;
      }
    }

    /// <summary>
    /// The same list object that DoComparison returns.
    /// </summary>
    public IEnumerable<string> AlterationSql
    {
      get
      {
        return this.m_alterationSql;
      }
    }

    //MSSQLComparisonProducer.Clear
    public void Clear()
    {
      // Resets per-table state only; m_markedForDeath, m_droppedColumns and m_alteredPrimaryKeys
      // keep their contents.
      this.ClearAlterationSql();
      this.m_columnsToModify.Clear();
      this.m_droppedConstraints.Clear();
      this.m_droppedIndexes.Clear();
    }

    //MSSQLComparisonProducer.ClearAlterationSql
    public void ClearAlterationSql()
    {
      this.m_alterationSql.Clear();
    }

    //MSSQLComparisonProducer.AddSql
    public void AddSql(string sql)
    {
      // Null or empty strings, for example from event hooks that return nothing, are ignored, so
      // hook results can be passed straight in.
      if (string.IsNullOrEmpty(sql))
        return;
      this.m_alterationSql.Add(sql);
    }

    //MSSQLComparisonProducer.SetCollation
    private void SetCollation(DbTable table)
    {
      // Gives every collation-requiring column that has no collation the table's collation. The
      // new table's columns are changed in place before ColumnsMatch reads them.
      foreach (DbColumn column in table.Columns)
      {
        if (DbDictionaryFactory.Dictionary().RequiresCollation(column.XType) && string.IsNullOrEmpty(column.Collation))
          column.Collation = table.Collation;
      }
    }

    //See interface IDbComparisonProducer.CompareExtendedProperties
    public int CompareExtendedProperties(DbTable newTable, DbTable oldTable)
    {
      int num = 0;
      // For each new column, its properties are matched by name against the old column of the same
      // name. Missing ones are added, and ones whose value differs ordinally are added for
      // computed columns and updated otherwise. Properties found only on the old column get a DROP
      // unless its name is in m_droppedColumns. Old columns absent from the new table are not
      // visited. Returns the number of statements scripted.
      for (int index1 = 0; index1 < newTable.Columns.Count; ++index1)
      {
        DbColumn newColumn = newTable.Columns.Column(index1);
        DbColumn oldColumn = oldTable.Columns.Extract(newColumn.ColumnName);
        for (int index2 = 0; index2 < newColumn.ExtendedPropertyCount(); ++index2)
        {
          ExtendedProperty extendedProperty = newColumn.ExtendedProperties.ElementAt<ExtendedProperty>(index2);
          // With no old column every property is treated as new.
          if (oldColumn == null || oldColumn.ExtendedProperties.FirstOrDefault<ExtendedProperty>(o => o.Name.Equals(extendedProperty.Name, StringComparison.InvariantCultureIgnoreCase)) == null)
          {
            ++num;
            this.AddSql(this.m_generator.AddExtendedProperty(newColumn, extendedProperty));
          }
          else
          {
            string propertyValue = oldColumn.GetExtendedPropertyValue(extendedProperty.Name);
            if (!propertyValue.Equals(extendedProperty.Value))
            {
              ++num;
              if (newColumn.IsComputed)
                this.AddSql(this.m_generator.AddExtendedProperty(newColumn, extendedProperty));
              else
                this.AddSql(this.m_generator.UpdateExtendedProperty(newColumn, extendedProperty));
            }
          }
        }
        // Only reached for columns present on both sides; the DROP is generated with the new
        // column's details.
        if (oldColumn != null)
        {
          for (int index2 = 0; index2 < oldColumn.ExtendedPropertyCount(); ++index2)
          {
            ExtendedProperty prop = oldColumn.ExtendedProperties.ElementAt<ExtendedProperty>(index2);
            if (newColumn.ExtendedProperties.FirstOrDefault<ExtendedProperty>(o => o.Name.Equals(prop.Name, StringComparison.InvariantCultureIgnoreCase)) == null)
            {
              if (this.m_droppedColumns.FirstOrDefault<string>(o => o.Equals(oldColumn.ColumnName, StringComparison.InvariantCultureIgnoreCase)) == null)
              {
                ++num;
                this.AddSql(this.m_generator.DropExtendedProperty(newColumn, prop));
              }
            }
          }
        }
      }
      return num;
    }
  }
}
