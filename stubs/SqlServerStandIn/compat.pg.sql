-- Stand-in for SQL Server: what PostgreSQL lacks for the program's SQL Server SQL, loaded into the
-- database before the schema.

-- SQL Server's POWER keeps the type of its first argument, so POWER(2, n) & flags is integer arithmetic.
CREATE FUNCTION power(integer, integer) RETURNS integer
    LANGUAGE sql IMMUTABLE STRICT
    AS 'SELECT (pg_catalog.power($1::numeric, $2::numeric))::integer';
