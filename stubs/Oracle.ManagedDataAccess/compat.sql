-- Stand-in for Oracle: functions and overloads that Oracle has, PostgreSQL with orafce lacks, and a job's statement calls.

create or replace function nvl(double precision, integer) returns double precision
    language sql immutable as 'select coalesce($1, $2)';

create or replace function decode(anyelement, anyelement, double precision, double precision) returns double precision
    language sql immutable as 'select case when $1 = $2 then $3 else $4 end';
