/*
 * Manages rows of the School table, each tied to a School_Classify row through sl_scid. It follows
 * the same pattern as the school-year service: parameterized insert and update, a show flag
 * flipped in place, duplicate-name checks, plain and visible-only lists, and paged listings
 * through the SQLDataHandler base. DataFrom joins School to School_Classify, so paged and
 * single-row reads can return the classification name sc_name, while DataTableName stays the bare
 * School table. Further lookups map an id to a name, or to a name and classification. They also
 * map a name to an id inside a caller's transaction, report whether a school is switched off, and
 * check whether three tables still reference given ids.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using DataAccessHelper;
namespace RecordDataService {
public class School_Service : SQLDataHandler {

	#region 方法

	//增加
	public bool Insert(object sl_scid, object sl_name, object sl_sort, object sl_show)
	{
		string strSql=" INSERT INTO [School] ([sl_scid], [sl_name], [sl_sort], [sl_show]) VALUES (@sl_scid, @sl_name, @sl_sort, @sl_show)";
		SqlParameter para1=new SqlParameter("@sl_scid",SqlDbType.Int);
		para1.Value=sl_scid;
		SqlParameter para2=new SqlParameter("@sl_name",SqlDbType.VarChar);
		para2.Value=sl_name;
		SqlParameter para3=new SqlParameter("@sl_sort",SqlDbType.Int);
		para3.Value=sl_sort;
		SqlParameter para4=new SqlParameter("@sl_show",SqlDbType.Bit);
		para4.Value=sl_show;
		
		if(SQLServerHepler.ExecuteNonQuery(Config.getConnectionString(),CommandType.Text,strSql,para1,para2,para3,para4)>0) 
			return true;
		else return false;
		
	}
	//修改
	public bool Update(object sl_scid, object sl_name, object sl_sort, object sl_id)
	{
		// sl_scid can change here, which moves the school to another classification; sl_show is
		// left as it is.
		string strSql=" UPDATE [School] SET [sl_scid] = @sl_scid, [sl_name] = @sl_name, [sl_sort] = @sl_sort WHERE [sl_id] = @sl_id";
		SqlParameter para1=new SqlParameter("@sl_scid",SqlDbType.Int);
		para1.Value=sl_scid;
		SqlParameter para2=new SqlParameter("@sl_name",SqlDbType.VarChar);
		para2.Value=sl_name;
		SqlParameter para3=new SqlParameter("@sl_sort",SqlDbType.Int);
		para3.Value=sl_sort;
		SqlParameter para4=new SqlParameter("@sl_id",SqlDbType.Int);
		para4.Value=sl_id;
		
		if(SQLServerHepler.ExecuteNonQuery(Config.getConnectionString(),CommandType.Text,strSql,para1,para2,para3,para4)>0) 
			return true;
		else return false;
	}


	protected override string ConnectionString()
	{
		return Config.getConnectionString();
	}

	protected override string DataFrom()
	{
		// The aliases let sc_name, which Paging and SelectNameAndClassify request, come from the
		// classification table. Because this is an inner join, a school whose sl_scid matches no
		// sc_id drops out of every read through this source.
		return "School as sl inner join School_Classify as sc on sl.sl_scid = sc.sc_id ";
	}

	protected override string DataKey()
	{
		return "sl_id";
	}
	protected override string DataTableName()
	{
		return "School";
	}

	protected override string EditColumns()
	{
		return " [sl_scid],[sl_name], [sl_sort]";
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
		// Index goes before size in the base call. Both orderings end with sl_id, so ties on
		// sl_sort stay stable between pages.
		DataTable table =base.PageInfo(pageindex,pagesize,"[sl_id],[sc_name],[sl_name], [sl_sort], [sl_show]","sl_sort,sl_id","sl_sort desc,sl_id desc",out count);
		if (table.Rows.Count>0)
		{
			table.DefaultView.Sort = "sl_sort,sl_id";
		}
		return table;
	}

	public DataTable QueryPaging(object name,int pagesize,int pageindex, out int count)
	{
		SqlParameter[] p = new SqlParameter[1];
		p[0]=new SqlParameter("@name",SqlDbType.VarChar);
		// Searches sl_name only, e.g. 'North' becomes '%North%'; the classification name is not
		// searched.
		p[0].Value=string.Format("%{0}%",name);

		DataTable table =base.PageInfo(pageindex,pagesize,"[sl_id],[sc_name],[sl_name], [sl_sort], [sl_show]","sl_sort,sl_id","sl_sort desc,sl_id desc","sl_name like @name",p,out count);
		if (table.Rows.Count>0)
		{
			table.DefaultView.Sort = "sl_sort,sl_id";
		}
		return table;
	}
	public bool ToggleShow(string commendKey)
	{
		string strSql = "Update School set  sl_show=~(Select sl_show From School where sl_id=@sl_id) where sl_id=@sl_id";
		SqlParameter p = new SqlParameter("@sl_id",SqlDbType.Int);
		p.Value = commendKey;

		if(SQLServerHepler.ExecuteNonQuery(Config.getConnectionString(),CommandType.Text,strSql,p)>0) 
			return true;
		else return false;
	}
	public bool IsExist(string sl_name)
	{
		string strSql = "Select Count(*) From School where sl_name=@sl_name";
		SqlParameter p = new SqlParameter("@sl_name",SqlDbType.VarChar);
		p.Value = sl_name;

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
		// Leaves out the school being edited, so its own unchanged name is not a conflict.
		string strSql = "Select Count(*) From School where sl_name=@sl_name AND sl_id<>@sl_id";
		SqlParameter para1 =new SqlParameter("@sl_name",SqlDbType.VarChar);
		para1.Value = name;
		SqlParameter para2 =new SqlParameter("@sl_id",SqlDbType.Int);
		para2.Value = EditID;

		if (Convert.ToInt32(SQLServerHepler.ExecuteScalar(Config.getConnectionString(),CommandType.Text,strSql,para1,para2))>0)
		{
			return true;
		}else
		{
			return false;
		}
	}
	public DataTable getSchoolNote()
	{
		// Like Fill, but also returns sl_show and includes hidden schools, so callers can tell
		// which ones are switched off.
		string strSql = "Select [sl_id],[sl_name],[sl_show] From  [School]  Order by  sl_sort";
		return SQLServerHepler.DataTable(Config.getConnectionString(),CommandType.Text,strSql);
	}

	public DataTable Fill()
	{
		string strSql = "Select [sl_id],[sl_name] From  [School]  Order by  sl_sort ";
		return SQLServerHepler.DataTable(Config.getConnectionString(),CommandType.Text,strSql);
	}

	public DataTable EntryFill()
	{
		// Unlike Fill, this returns only schools whose sl_show is 1.
		string strSql = "Select [sl_id],[sl_name] From  [School] where sl_Show=1  Order by  sl_sort ";
		return SQLServerHepler.DataTable(Config.getConnectionString(),CommandType.Text,strSql);
	}

	public string SelectName(string slid)
	{
		string strSql = "Select sl_name From [School] where [sl_id]=@sl_id";
		SqlParameter p = new SqlParameter("@sl_id",SqlDbType.Int);
		p.Value = slid;
		Object obj=SQLServerHepler.ExecuteScalar(Config.getConnectionString(),CommandType.Text,strSql,p);
		// A missing id gives null here, while getSchoolID gives an empty string for a missing
		// name.
		if(obj==null)return null;
		return obj.ToString();
	}

	public DataRow SelectNameAndClassify(string schoolid)
	{
		// Reads through the joined DataFrom source, so sc_name comes back with the school.
		string strSql = string.Format("Select [sl_name],[sl_scid],[sc_name] From {0} where [sl_id]=@sl_id",DataFrom());
		SqlParameter p = new SqlParameter("@sl_id",SqlDbType.Int);
		p.Value = schoolid;
		return SQLServerHepler.DataRow(Config.getConnectionString(),CommandType.Text,strSql,p);
	}


	//检查是否存在引用
	public bool ExistJoin(string deleteList)
	{
		List<string> ids = new List<string>();
		foreach (string part in (deleteList ?? string.Empty).Split(','))
		{
			int id;
			// Same filtering as the school-year check: only integer entries survive, e.g. "'7',8"
			// gives 7,8. The rebuilt text is placed into all three IN clauses.
			if (int.TryParse(part.Trim().Trim('\''), out id)) ids.Add(id.ToString());
		}
		if (ids.Count == 0) return false;
		deleteList = string.Join(",", ids);

		// The three EXISTS tests, on TeacherPerformance (tp_slid), TeacherBasic (tb_school) and
		// School_User (ur_school), are joined with OR. One referencing row in any of them is
		// enough to return a row.
		string tsql = string.Format(@"SELECT 1 WHERE 
            exists(Select * From TeacherPerformance as tp inner join School as sl on tp.tp_slid = sl.sl_id where sl_id in({0}))
            or
            exists(Select * From TeacherBasic as tb inner join School as sl on tb.tb_school = sl.sl_id where sl_id in({0}))
            or
            exists(Select * From School_User as su inner join School as sl on su.ur_school = sl.sl_id where sl_id in({0}))",deleteList );
		if(SQLServerHepler.ExecuteScalar(Config.getConnectionString(),CommandType.Text,tsql)==null)return false;
		else return true;
	}
	//检查是否停用
	public bool isCancel(object schoolid)
	{
		string strSql = "Select sl_show From  [School] where sl_id=@sl_id";
		SqlParameter p =  new SqlParameter("@sl_id",SqlDbType.Int);
		p.Value = schoolid;
						
		// sl_show of 1 means shown, so the result is true when the school is switched off. If the
		// scalar comes back null, Convert.ToBoolean gives false and the school is reported as
		// switched off.
		return !Convert.ToBoolean(SQLServerHepler.ExecuteScalar(Config.getConnectionString(),CommandType.Text,strSql,p));

	}
	public string getSchoolID(object schoolName,SqlTransaction tran)
	{
		string strSql = "Select sl_id From [School] where sl_name=@sl_name";
		SqlParameter p =  new SqlParameter("@sl_name",SqlDbType.VarChar);
		p.Value = schoolName;
						
		// Runs on the caller's transaction, so it sees rows written earlier in that transaction,
		// and the transaction's connection must still be open.
		object obj = SQLServerHepler.ExecuteScalar(tran,CommandType.Text,strSql,p);
		// An unknown name gives an empty string. If several schools share the name, the id comes
		// from whichever row the query returns first.
		if(obj==null) return string.Empty;
		return obj.ToString();

	}
		#endregion
}
}
