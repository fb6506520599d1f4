-- Stand-in for Oracle: functions and overloads that Oracle has, PostgreSQL with orafce lacks, and a job's statement calls.

create or replace function nvl(double precision, integer) returns double precision
    language sql immutable as 'select coalesce($1, $2)';

create or replace function decode(anycompatible, anycompatible, double precision, double precision) returns double precision
    language sql immutable as 'select case when $1 = $2 then $3 else $4 end';

-- decode with seven pairs
create or replace function decode(anyelement, anyelement, integer, anyelement, integer, anyelement, integer, anyelement, integer,
                                  anyelement, integer, anyelement, integer, anyelement, integer) returns integer
    language sql immutable as
    'select case $1 when $2 then $3 when $4 then $5 when $6 then $7 when $8 then $9 when $10 then $11 when $12 then $13 when $14 then $15 end';

-- to_date reads a month name where the format says MM, as Oracle does
-- (start-database puts public before pg_catalog in the search path, so this one is found first)
create or replace function to_date(text, text) returns date
    language sql stable as
    'select pg_catalog.to_date($1, case when $1 ~ ''[A-Za-z]'' then regexp_replace($2, ''MM'', ''Mon'', ''i'') else $2 end)';

-- nvl(number, '') gives the number, which || then turns into text
create or replace function nvl(double precision, text) returns text
    language sql immutable as 'select coalesce($1::text, $2)';
