/*
 * Reads and writes rows of the School_Year table with parameterized SQL: insert, update, a show
 * flag flipped in place, duplicate-name checks, full and visible-only lists, and paged listings.
 * The overrides give the SQLDataHandler base the table name, key column, key type and edit
 * columns, and the base's SelectItem and PageInfo do the shared reading. ExistJoin reports whether
 * TeacherPerformance rows still point at any id in a comma-separated list.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using DataAccessHelper;
namespace RecordDataService {
public class SchoolYear_Service : SQLDataHandler {

	#region 方法

	//增加
	public bool Insert(object sy_name, object sy_sort, object sy_show)
	{
		string strSql=" INSERT INTO [School_Year] ([sy_name], [sy_sort], [sy_show]) VALUES (@sy_name, @sy_sort, @sy_show)";
		SqlParameter para1=new SqlParameter("@sy_name",SqlDbType.VarChar);
		para1.Value=sy_name;
		SqlParameter para2=new SqlParameter("@sy_sort",SqlDbType.Int);
		para2.Value=sy_sort;
		SqlParameter para3=new SqlParameter("@sy_show",SqlDbType.Bit);
		para3.Value=sy_show;
		
		// True only when the helper reports at least one affected row.
		if(SQLServerHepler.ExecuteNonQuery(Config.getConnectionString(),CommandType.Text,strSql,para1,para2,para3)>0) 
			return true;
		else return false;
		
	}
	//修改
	public bool Update(object sy_name, object sy_sort, object sy_id)
	{
		// Only name and sort change here; sy_show is set by Insert and flipped by ToggleShow. An
		// unknown sy_id updates nothing and returns false.
		string strSql=" UPDATE [School_Year] SET [sy_name] = @sy_name, [sy_sort] = @sy_sort WHERE [sy_id] = @sy_id";
		SqlParameter para1=new SqlParameter("@sy_name",SqlDbType.VarChar);
		para1.Value=sy_name;
		SqlParameter para2=new SqlParameter("@sy_sort",SqlDbType.Int);
		para2.Value=sy_sort;
		SqlParameter para3=new SqlParameter("@sy_id",SqlDbType.Int);
		para3.Value=sy_id;
		
		if(SQLServerHepler.ExecuteNonQuery(Config.getConnectionString(),CommandType.Text,strSql,para1,para2,para3)>0) 
			return true;
		else return false;
	}


	protected override string ConnectionString()
	{
		return Config.getConnectionString();
	}

	protected override string DataFrom()
	{
		return "School_Year";
	}

	protected override string DataKey()
	{
		return "sy_id";
	}
	protected override string DataTableName()
	{
		return "School_Year";
	}

	protected override string EditColumns()
	{
		return " [sy_name], [sy_sort]";
	}

	public DataRow SelectEditItem(string editID){
		return base.SelectItem(editID,EditColumns());
	}

	protected override SqlDbType KeyType()
	{
		return SqlDbType.Int;
	}

	public DataTable Paging(int pagesize, int pageindex, out int count)
	{
		// The base gets the page index before the page size, the reverse of this method's own
		// parameters. Both order strings end with sy_id, so rows with equal sy_sort keep a fixed
		// order across pages.
		DataTable table =base.PageInfo(pageindex,pagesize,"[sy_id],[sy_name], [sy_sort], [sy_show]","sy_sort,sy_id","sy_sort desc,sy_id desc",out count);
		if (table.Rows.Count>0)
		{
			// Sorting the DefaultView changes only views bound to it; table.Rows keep the order
			// the query returned.
			table.DefaultView.Sort = "sy_sort,sy_id";
		}
		return table;
	}

	public DataTable QueryPaging(object name,int pagesize,int pageindex, out int count)
	{
		SqlParameter[] p = new SqlParameter[1];
		p[0]=new SqlParameter("@name",SqlDbType.VarChar);
		// Makes a substring match, e.g. 'Spring' becomes '%Spring%'; a null name gives '%%', which
		// matches every non-null sy_name.
		p[0].Value=string.Format("%{0}%",name);

		DataTable table =base.PageInfo(pageindex,pagesize,"[sy_id],[sy_name], [sy_sort], [sy_show]","sy_sort,sy_id","sy_sort desc,sy_id desc","sy_name like @name",p,out count);
		if (table.Rows.Count>0)
		{
			table.DefaultView.Sort = "sy_sort,sy_id";
		}
		return table;
	}
	public bool ToggleShow(string commendKey)
	{
		// The bitwise NOT on the bit column turns 1 into 0 and 0 into 1 in a single statement.
		string strSql = "Update School_Year set  sy_show=~(Select sy_show From School_Year where sy_id=@sy_id) where sy_id=@sy_id";
		SqlParameter p = new SqlParameter("@sy_id",SqlDbType.Int);
		p.Value = commendKey;

		if(SQLServerHepler.ExecuteNonQuery(Config.getConnectionString(),CommandType.Text,strSql,p)>0) 
			return true;
		else return false;
	}
	public bool IsExist(string sy_name)
	{
		string strSql = "Select Count(*) From School_Year where sy_name=@sy_name";
		SqlParameter p = new SqlParameter("@sy_name",SqlDbType.VarChar);
		p.Value = sy_name;

		if (Convert.ToInt32(SQLServerHepler.ExecuteScalar(Config.getConnectionString(),CommandType.Text,strSql,p))>0)
		{
			return true;
		}else
		{
			return false;
		}
	}

	public bool IsExist(string name, string EditID)
	{
		// Leaves out the row being edited, so saving a year under its own unchanged name is not a
		// duplicate.
		string strSql = "Select Count(*) From School_Year where sy_name=@sy_name AND sy_id<>@sy_id";
		SqlParameter para1 =new SqlParameter("@sy_name",SqlDbType.VarChar);
		para1.Value = name;
		SqlParameter para2 =new SqlParameter("@sy_id",SqlDbType.Int);
		para2.Value = EditID;

		if (Convert.ToInt32(SQLServerHepler.ExecuteScalar(Config.getConnectionString(),CommandType.Text,strSql,para1,para2))>0)
		{
			return true;
		}else
		{
			return false;
		}
	}
	public DataTable Fill()
	{
		string strSql = "Select [sy_id],[sy_name] From School_Year  Order by [sy_sort] ";
		return SQLServerHepler.DataTable(Config.getConnectionString(),CommandType.Text,strSql);
	}
	public DataTable EntryFill()
	{
		string strSql = "Select [sy_id],[sy_name] From School_Year Where [sy_show]=1 Order by [sy_sort] ";
		return SQLServerHepler.DataTable(Config.getConnectionString(),CommandType.Text,strSql);
	}

	//检查是否存在引用
	public bool ExistJoin(string deleteList)
	{
		List<string> ids = new List<string>();
		foreach (string part in (deleteList ?? string.Empty).Split(','))
		{
			int id;
			// Keeps only entries that parse as integers after trimming spaces and single quotes,
			// e.g. "'3', 5,x" yields 3 and 5. The rebuilt text, placed straight into the IN
			// clause, holds only integer text.
			if (int.TryParse(part.Trim().Trim('\''), out id)) ids.Add(id.ToString());
		}
		if (ids.Count == 0) return false;
		deleteList = string.Join(",", ids);

		//TeacherPerformance
		string tsql = string.Format(@"Select 1 WHERE 
            exists(Select * From TeacherPerformance as tp inner join School_Year as sy on tp.tp_syid = sy.sy_id where sy_id in({0}))",deleteList);
		// SELECT 1 WHERE EXISTS returns a row only when a reference exists, so a null scalar means
		// no TeacherPerformance row uses these years.
		if(SQLServerHepler.ExecuteScalar(Config.getConnectionString(),CommandType.Text,tsql)==null)return false;
		else return true;
	}

		#endregion
}
}
