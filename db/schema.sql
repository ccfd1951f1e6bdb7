CREATE TABLE scheme_master (
    xplaza_group_id int NOT NULL,
    scheme_code text NOT NULL,
    exchange_code int NOT NULL,
    min_purchase_amount_new_investors numeric NOT NULL,
    max_purchase_amount numeric NOT NULL,
    min_redemption_units numeric NOT NULL,
    max_redeem_units numeric NOT NULL,
    amc_scheme_code text,
    rta_code text,
    option_code text,
    nfo boolean NOT NULL,
    tax_saving boolean NOT NULL,
    purchase_flag text,
    redeem_flag text,
    sip_flag text,
    option_name text,
    purchase_cut_off_time text,
    min_purchase_amount_existing_investors numeric NOT NULL,
    transfer_in_flag text,
    transfer_in_flag_amc text,
    PRIMARY KEY (xplaza_group_id, scheme_code, exchange_code)
);

CREATE TABLE user_profile (
    profile_id serial PRIMARY KEY,
    user_id int NOT NULL,
    profile_name text NOT NULL,
    default_flag char(1) NOT NULL,
    system_flag char(1) NOT NULL,
    schemes_xml text NOT NULL,
    position int
);
