#!/bin/bash
# Creates a store database through the SQL Server stand-in (or a SQL Server) and loads Loja.sql into it.
# Usage: cria-banco.sh <database> [server] [user] [password]
set -e
banco=$1
servidor=${2:-127.0.0.1,1433}
usuario=${3:-mgv6adm}
senha=${4:-mgv6adm}
esquema=$(dirname "$(readlink -f "$0")")/Loja.sql
csharp -r:System.Data.dll -e "
var cs = \"Data Source=$servidor;User ID=$usuario;Password=$senha;Pooling=false;Initial Catalog=\";
using (var c = new System.Data.SqlClient.SqlConnection(cs + \"postgres\")) { c.Open(); new System.Data.SqlClient.SqlCommand(\"CREATE DATABASE $banco\", c).ExecuteNonQuery(); }
using (var c = new System.Data.SqlClient.SqlConnection(cs + \"$banco\")) { c.Open(); new System.Data.SqlClient.SqlCommand(System.IO.File.ReadAllText(\"$esquema\"), c).ExecuteNonQuery(); }
"
