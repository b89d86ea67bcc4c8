-- The report client's database (SQL Server): what the upgrade dialog imports.
create table DataSource (Id nvarchar(50) not null primary key, Name nvarchar(100) null, Type int not null, Parameters nvarchar(1000) null)
create table Department (Id nvarchar(50) not null primary key, Name nvarchar(100) null, Parent nvarchar(50) null, Note nvarchar(200) null)
create table Task (Code nvarchar(20) not null primary key, Name nvarchar(50) not null, Period int not null, Note nvarchar(200) null, Closed bit not null)
create table Scheme (Task nvarchar(20) not null, Code nvarchar(50) not null, Name nvarchar(100) null, Kind int not null, Note nvarchar(200) null,
	Unit nvarchar(10) null, Parent nvarchar(50) null, Property ntext null, Formula ntext null, Format ntext null, primary key (Task, Code))
create table Report (Task nvarchar(20) not null, Department nvarchar(50) not null, Ordinal nvarchar(20) not null, Scheme nvarchar(50) not null,
	Unit nvarchar(10) null, Reporter ntext null, Result ntext null, primary key (Task, Department, Ordinal, Scheme))
