-- 教师档案数据库结构 (SQL Server)

CREATE TABLE [admin] (
    [username] varchar(50) NOT NULL PRIMARY KEY,
    [password] varchar(50) NULL,
    [adminName] varchar(50) NULL,
    [note] varchar(200) NULL,
    [islogin] bit NULL,
    [isSystemAdmin] bit NULL,
    [answer] nvarchar(100) NULL,
    [question] nvarchar(100) NULL,
    [phone] nvarchar(100) NULL,
    [cdate] datetime NULL DEFAULT (getdate())
);

CREATE TABLE [Degree] (
    [de_id] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [de_name] varchar(50) NULL,
    [de_sort] int NULL,
    [de_show] bit NULL
);

CREATE TABLE [Exam_Type] (
    [et_id] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [et_name] varchar(50) NULL,
    [et_sort] int NULL,
    [et_show] bit NULL
);

CREATE TABLE [Grade] (
    [ge_id] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [ge_name] varchar(50) NULL,
    [ge_sort] int NULL,
    [ge_show] bit NULL
);

CREATE TABLE [Major] (
    [mr_id] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [mr_name] varchar(100) NULL,
    [mr_sort] int NULL,
    [mr_show] bit NULL
);

CREATE TABLE [School_Classify] (
    [sc_id] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [sc_name] varchar(50) NULL,
    [sc_sort] int NULL,
    [sc_show] bit NULL
);

CREATE TABLE [School] (
    [sl_id] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [sl_scid] int NULL,
    [sl_name] varchar(100) NULL,
    [sl_sort] int NULL,
    [sl_show] bit NULL
);

CREATE TABLE [School_User] (
    [ur_id] varchar(50) NOT NULL PRIMARY KEY,
    [ur_school] int NULL,
    [ur_username] varchar(50) NULL,
    [ur_password] varchar(200) NULL,
    [ur_login] bit NULL DEFAULT (1),
    [ur_cdate] datetime NULL DEFAULT (getdate()),
    [ur_note] varchar(200) NULL
);

CREATE TABLE [School_Year] (
    [sy_id] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [sy_name] varchar(50) NULL,
    [sy_sort] int NULL,
    [sy_show] bit NULL
);

CREATE TABLE [Subject] (
    [st_id] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [st_name] varchar(50) NULL,
    [st_sort] int NULL,
    [st_show] bit NULL
);

CREATE TABLE [Term] (
    [tm_id] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [tm_name] varchar(50) NULL,
    [tm_sort] int NULL,
    [tm_show] bit NULL
);

CREATE TABLE [Title] (
    [te_id] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [te_name] varchar(50) NULL,
    [te_sort] int NULL,
    [te_show] bit NULL
);

CREATE TABLE [TeacherBasic] (
    [tb_id] varchar(50) NOT NULL PRIMARY KEY,
    [tb_school] int NULL,
    [tb_name] varchar(50) NULL,
    [tb_sex] bit NULL,
    [tb_birth] datetime NULL,
    [tb_nation] varchar(50) NULL,
    [tb_idNumber] varchar(50) NULL,
    [tb_entryDegree] int NULL,
    [tb_eg_school] varchar(100) NULL,
    [tb_FinalDegree] int NULL,
    [tb_fg_school] varchar(100) NULL,
    [tb_e_major] int NULL,
    [tb_e_major2] int NULL,
    [tb_f_major] int NULL,
    [tb_workTime] int NULL,
    [tb_title] int NULL,
    [tb_state] int NULL,
    [tb_note] varchar(500) NULL,
    [tb_idate] datetime NULL DEFAULT (getdate())
);

CREATE TABLE [TeacherBasicRecycleBin] (
    [tb_id] varchar(50) NOT NULL PRIMARY KEY,
    [tb_school] int NULL,
    [tb_name] varchar(50) NULL,
    [tb_sex] bit NULL,
    [tb_birth] datetime NULL,
    [tb_nation] varchar(50) NULL,
    [tb_idNumber] varchar(50) NULL,
    [tb_entryDegree] int NULL,
    [tb_eg_school] varchar(100) NULL,
    [tb_FinalDegree] int NULL,
    [tb_fg_school] varchar(100) NULL,
    [tb_e_major] int NULL,
    [tb_e_major2] int NULL,
    [tb_f_major] int NULL,
    [tb_workTime] int NULL,
    [tb_title] int NULL,
    [tb_state] int NULL,
    [tb_note] varchar(500) NULL,
    [tb_rdate] datetime NULL DEFAULT (getdate())
);

CREATE TABLE [TeacherPerformance] (
    [tp_id] varchar(50) NOT NULL PRIMARY KEY,
    [tp_tbid] varchar(50) NULL,
    [tp_syid] int NULL,
    [tp_term] int NULL,
    [tp_slid] int NULL,
    [tp_scid] int NULL,
    [tp_geid] int NULL,
    [tp_class] varchar(50) NULL,
    [tp_studNumber] int NULL,
    [tp_stid] int NULL,
    [tp_avg] float NULL,
    [tp_pass] float NULL,
    [tp_er] float NULL,
    [tp_etid] int NULL,
    [tp_idate] datetime NULL DEFAULT (getdate()),
    [tp_user] varchar(50) NULL
);

CREATE TABLE [TeacherPerformanceRecycleBin] (
    [tp_id] varchar(50) NOT NULL PRIMARY KEY,
    [tp_tbid] varchar(50) NULL,
    [tp_syid] int NULL,
    [tp_term] int NULL,
    [tp_slid] int NULL,
    [tp_scid] int NULL,
    [tp_geid] int NULL,
    [tp_class] varchar(50) NULL,
    [tp_studNumber] int NULL,
    [tp_stid] int NULL,
    [tp_avg] float NULL,
    [tp_pass] float NULL,
    [tp_er] float NULL,
    [tp_etid] int NULL,
    [tp_idate] datetime NULL,
    [tp_user] varchar(50) NULL,
    [tp_rdate] datetime NULL DEFAULT (getdate())
);
