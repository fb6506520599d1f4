-- Stand-in for Oracle: functions and overloads that Oracle has, PostgreSQL with orafce lacks, and a job's statement calls.

create or replace function nvl(double precision, integer) returns double precision
    language sql immutable as 'select coalesce($1, $2)';
