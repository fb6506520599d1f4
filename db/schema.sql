-- Tables and functions that the jobs' statements read, in their plainest form.

-- Settlement master (LdAddon.ldclasslibrary.getSettlementmaster)
create table settlement_master (
    firm_number varchar(10),
    settlement_date date,
    statement_settlement_code varchar(20),
    introducer_flag varchar(1),
    mtu_amount double precision,
    loginname varchar(30),
    subho varchar(20),
    hierarchylevel varchar(20)
);

-- J7 excess collateral / call auction breakup
create table cm_sett_mst (sett_no varchar(20), sett_type varchar(5), auction_part varchar(5));
create table cm_cmbill_mst (bill_no varchar(20), firm_no integer, bill_dt date, sett_no varchar(20), sett_type varchar(5));
create table cm_bill_det (
    bill_no varchar(20), branch_cd varchar(10), party_cd varchar(20), scrip_cd varchar(20), inst_type varchar(5),
    clear_mode varchar(1), balshareval double precision, obligdelv double precision
);
create table fo_sett_mst (sett_no varchar(20), sett_type varchar(5), auction_part varchar(5));
create table fo_cmbill_mst (bill_no varchar(20), firm_no integer, bill_dt date, sett_no varchar(20), sett_type varchar(5));
create table fo_bill_det (
    bill_no varchar(20), branch_cd varchar(10), party_cd varchar(20), scrip_cd varchar(20),
    clear_mode varchar(1), balshareval double precision, obligdelv double precision
);
create table client_brok_det (
    firm_no integer, branch_cd varchar(10), party_cd varchar(20), cl_type varchar(1), d_from date, d_to date,
    personvarmar double precision
);
create table personalmar_hist_mst (firm_no integer, branch_cd varchar(10), party_cd varchar(20), scrictpertper double precision);
create schema mrgemployee;
create table mrgemployee.collat_reduc_stmt (order_number varchar(30), eff_dt date, collateral double precision);
create table materialized_col (
    party_code varchar(30), auction_type2 varchar(40), netobligvalue double precision, sauda_date date,
    tran_cat varchar(5), bdp_id varchar(10)
);
create table client_mst (
    firm_no integer, branch_cd varchar(10), party_cd varchar(20), party_name varchar(60), d_from date, d_to date,
    las_client varchar(1)
);
